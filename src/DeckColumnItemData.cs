/// <summary>
/// One card slot of a squad column: the card in it and the state a drag leaves on it. A special
/// card (DeckItemVO.IsSpecialCard, two cells) sits in its slot and marks the slot after it as its
/// second cell (isFakeData), which holds no card of its own.
/// </summary>
public class DeckColumnItemData
{
    /// <summary>The card in the slot, or null for an empty slot or a second cell.</summary>
    public DeckItemVO cardData;

    /// <summary>The slot is the second cell of the special card in the slot before it.</summary>
    public bool isFakeData;

    /// <summary>Position of the slot in its column, 0 to 3.</summary>
    public int index;

    /// <summary>The squad (column) the slot belongs to, 0 to 2.</summary>
    public int columnIndex;

    /// <summary>
    /// How much of the dragged card covers the slot while the touch is over it, in square UI
    /// pixels; 0 when the drag is not over the slot. The largest one wins the drop.
    /// </summary>
    public float collisionArea;

    /// <summary>A card dragged from this column is to be dropped here (it swaps places with this slot's card).</summary>
    public bool isReplaceSelected;

    /// <summary>A card dragged in from the spare cards is to be dropped here.</summary>
    public bool isAddSelected;

    public DeckColumnItemData()
    {
    }

    /// <summary>Puts the card in the slot; a slot that holds a card is no second cell.</summary>
    public void SetData(DeckItemVO card)
    {
        cardData = card;
        if (card != null)
        {
            isFakeData = false;
        }
    }

    /// <summary>Whether the slot holds a card that takes two cells.</summary>
    public bool IsSpecialCard()
    {
        return cardData != null && cardData.IsSpecialCard();
    }
}
