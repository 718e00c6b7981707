/// <summary>
/// One arena reward as a reward list shows it (CommonItemDataLink). The same entry as RewardVO
/// ({type, subType, count, extra}), with extra read as the card a card reward gives.
/// </summary>
public class ArenaRewardItemVO
{
    /// <summary>1 an item, 2 a card, 3 a resource (PropertyUtil.TypeItem ... TypeRes).</summary>
    public int type;

    /// <summary>The item id or the resource kind; -1 when the entry names none.</summary>
    public int subType = -1;

    public int count;

    /// <summary>The card of a card reward.</summary>
    public DeckItemVO extra;
}
