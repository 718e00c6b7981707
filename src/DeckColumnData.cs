using System.Collections.Generic;

/// <summary>
/// One squad of the team: a column of four card slots, filled in order by AddItem (DeckProxy.InitTableData
/// reads four gids per column). A special card takes its slot and the one after it, whose second cell
/// is marked isFakeData and written as -1 in the deck string. The party screens drop cards on the slots
/// a drag selected (isAddSelected, isReplaceSelected) and call ResetColumnState afterwards.
/// </summary>
public class DeckColumnData
{
    /// <summary>Card slots in a column.</summary>
    private const int SlotCount = 4;

    public List<DeckColumnItemData> itemDatas;

    public DeckColumnData()
    {
        itemDatas = new List<DeckColumnItemData>();
    }

    /// <summary>
    /// Adds the next slot of the column with the card (null: empty). After a special card the next
    /// slot is its second cell when the deck gives it no other card. A fifth slot is refused.
    /// </summary>
    public void AddItem(DeckItemVO card, int columnIndex)
    {
        if (itemDatas.Count >= SlotCount)
        {
            FC.Debug.LogError("squad column " + columnIndex + " already has " + SlotCount + " slots");
            return;
        }
        DeckColumnItemData slot = new DeckColumnItemData();
        slot.index = itemDatas.Count;
        slot.columnIndex = columnIndex;
        DeckColumnItemData previous = slot.index > 0 ? itemDatas[slot.index - 1] : null;
        if (previous != null && previous.IsSpecialCard() && (card == null || card.gid == previous.cardData.gid))
        {
            slot.isFakeData = true;
        }
        else
        {
            slot.SetData(card);
        }
        itemDatas.Add(slot);
    }

    /// <summary>The squad's leader: the card in the first slot that holds one, or null.</summary>
    public DeckItemVO GetColumnLeader()
    {
        foreach (DeckColumnItemData slot in itemDatas)
        {
            if (slot.cardData != null)
            {
                return slot.cardData;
            }
        }
        return null;
    }

    /// <summary>The card of every slot in order, null for empty slots and second cells.</summary>
    public List<DeckItemVO> GetDeckItemVoDatas()
    {
        List<DeckItemVO> cards = new List<DeckItemVO>();
        foreach (DeckColumnItemData slot in itemDatas)
        {
            cards.Add(slot.cardData);
        }
        return cards;
    }

    /// <summary>The column's four gids joined with commas, -1 for an empty slot or a second cell: "3,-1,5,-1".</summary>
    public string ToStr()
    {
        string res = string.Empty;
        for (int i = 0; i < SlotCount; i++)
        {
            DeckItemVO card = i < itemDatas.Count ? itemDatas[i].cardData : null;
            res += card != null ? card.gid.ToString() : "-1";
            if (i < SlotCount - 1)
            {
                res += ",";
            }
        }
        return res;
    }

    /// <summary>True when every slot holds a card or is a special card's second cell (no gap).</summary>
    public bool IsFullColumn()
    {
        if (itemDatas.Count < SlotCount)
        {
            return false;
        }
        foreach (DeckColumnItemData slot in itemDatas)
        {
            if (slot.cardData == null && !slot.isFakeData)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Sum of an int field of the squad's cards ("HP", "ATK").</summary>
    public int CaculateSquadProperty(string prop)
    {
        return PartyUtil.GetSumByProperty(prop, GetDeckItemVoDatas());
    }

    /// <summary>
    /// Moves the card of source (a slot of this column dragged in the column) to the slot the drag
    /// selected (isReplaceSelected; a second cell stands for its card's slot); the card there takes
    /// the source's place. Cards that no longer fit anywhere in the column are returned, for the
    /// spare cards; nothing moves when no other slot is selected.
    /// </summary>
    public List<DeckItemVO> ReplaceData(DeckColumnItemData source)
    {
        List<DeckItemVO> pushedOut = new List<DeckItemVO>();
        int from = itemDatas.IndexOf(source);
        if (from < 0 || source.cardData == null)
        {
            return pushedOut;
        }
        int to = -1;
        for (int i = 0; i < itemDatas.Count; i++)
        {
            if (itemDatas[i].isReplaceSelected)
            {
                to = OwnerIndex(i);
                break;
            }
        }
        if (to < 0 || to == from)
        {
            return pushedOut;
        }

        DeckItemVO moving = Take(from);
        DeckItemVO other = Take(to);
        List<DeckItemVO> displaced = Put(moving, Fit(moving, to));
        if (other != null)
        {
            int back = Fit(other, from);
            if (CanPut(other, back))
            {
                Put(other, back);
            }
            else
            {
                displaced.Insert(0, other);
            }
        }
        // Cards pushed aside take the first free cells, or leave the column.
        foreach (DeckItemVO card in displaced)
        {
            int at = FirstFree(card);
            if (at >= 0)
            {
                Put(card, at);
            }
            else
            {
                pushedOut.Add(card);
            }
        }
        Normalize();
        return pushedOut;
    }

    /// <summary>
    /// Clears what the last drag left on the slots (selections, collision areas) and sets the second
    /// cells again from the cards, after the screen changed slots directly.
    /// </summary>
    public void ResetColumnState()
    {
        foreach (DeckColumnItemData slot in itemDatas)
        {
            slot.isReplaceSelected = false;
            slot.isAddSelected = false;
            slot.collisionArea = 0f;
        }
        Normalize();
    }

    /// <summary>
    /// The slots a card dropped from the spare cards goes to: the slot the drag selected
    /// (isAddSelected), or else the first free slot; a special card gets two slots in a row (never
    /// starting in the last slot). The first slot takes the card, the second becomes its second cell;
    /// a slot whose card loses its second cell follows them, so its card is cleared too. Empty when no
    /// slot is free.
    /// </summary>
    public List<DeckColumnItemData> GetAvailableSlot(bool isSpecialCard)
    {
        List<DeckColumnItemData> slots = new List<DeckColumnItemData>();
        int span = isSpecialCard ? 2 : 1;
        int chosen = -1;
        for (int i = 0; i < itemDatas.Count; i++)
        {
            if (itemDatas[i].isAddSelected)
            {
                chosen = OwnerIndex(i);
                break;
            }
        }
        if (chosen >= 0)
        {
            int start = chosen > itemDatas.Count - span ? itemDatas.Count - span : chosen;
            if (start < 0)
            {
                return slots;
            }
            for (int i = start; i < start + span; i++)
            {
                slots.Add(itemDatas[i]);
            }
            int owner = OwnerIndex(start);
            if (owner != start)
            {
                slots.Add(itemDatas[owner]);
            }
            return slots;
        }
        for (int i = 0; i + span <= itemDatas.Count; i++)
        {
            if (IsFree(i) && (span == 1 || IsFree(i + 1)))
            {
                for (int j = i; j < i + span; j++)
                {
                    slots.Add(itemDatas[j]);
                }
                break;
            }
        }
        return slots;
    }

    /// <summary>The slot holding the card of slot i (the one before it for a second cell).</summary>
    private int OwnerIndex(int i)
    {
        return i > 0 && itemDatas[i].isFakeData ? i - 1 : i;
    }

    private bool IsFree(int i)
    {
        return itemDatas[i].cardData == null && !itemDatas[i].isFakeData;
    }

    private static int Span(DeckItemVO card)
    {
        return card.IsSpecialCard() ? 2 : 1;
    }

    /// <summary>Where a card placed at slot i starts: a special card never starts in the last slot.</summary>
    private int Fit(DeckItemVO card, int i)
    {
        int last = itemDatas.Count - Span(card);
        return i > last ? last : i;
    }

    private bool CanPut(DeckItemVO card, int at)
    {
        if (at < 0 || at + Span(card) > itemDatas.Count)
        {
            return false;
        }
        for (int i = at; i < at + Span(card); i++)
        {
            if (!IsFree(i))
            {
                return false;
            }
        }
        return true;
    }

    private int FirstFree(DeckItemVO card)
    {
        for (int i = 0; i < itemDatas.Count; i++)
        {
            if (CanPut(card, i))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>Takes the card of slot i (and its second cell) out of the column.</summary>
    private DeckItemVO Take(int i)
    {
        int owner = OwnerIndex(i);
        DeckItemVO card = itemDatas[owner].cardData;
        itemDatas[owner].cardData = null;
        if (card != null && card.IsSpecialCard() && owner + 1 < itemDatas.Count)
        {
            itemDatas[owner + 1].isFakeData = false;
        }
        return card;
    }

    /// <summary>Puts the card at slot at; the cards in the cells it needs are taken out and returned.</summary>
    private List<DeckItemVO> Put(DeckItemVO card, int at)
    {
        List<DeckItemVO> displaced = new List<DeckItemVO>();
        if (at < 0)
        {
            displaced.Add(card);
            return displaced;
        }
        for (int i = at; i < at + Span(card) && i < itemDatas.Count; i++)
        {
            DeckItemVO there = Take(i);
            if (there != null)
            {
                displaced.Add(there);
            }
        }
        itemDatas[at].SetData(card);
        if (Span(card) == 2 && at + 1 < itemDatas.Count)
        {
            itemDatas[at + 1].isFakeData = true;
        }
        return displaced;
    }

    /// <summary>Numbers the slots and marks the second cells from the special cards before them.</summary>
    private void Normalize()
    {
        for (int i = 0; i < itemDatas.Count; i++)
        {
            DeckColumnItemData slot = itemDatas[i];
            slot.index = i;
            slot.isFakeData = slot.cardData == null && i > 0 && itemDatas[i - 1].IsSpecialCard();
        }
    }
}
