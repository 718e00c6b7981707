/// <summary>
/// What the enhance screen's preview panel shows (store DataStoreEnhanceDetail): the base card,
/// or the card it would become with the chosen sacrifices, and the values around it.
/// </summary>
public class EnhanceCardDetail
{
    /// <summary>The card shown in the base card slot; null while no base card is chosen.</summary>
    public DeckItemVO mainInfo;

    /// <summary>Level, HP and ATK as shown: the plain value, or the value plus the gain in colour markup.</summary>
    public string enhanceLv;

    public string enhanceHp;

    public string enhanceAtk;

    /// <summary>Exp towards the next level in percent; -1 when there is nothing to show.</summary>
    public int enhanceExp = -1;

    /// <summary>The gold the enhance costs; -1 when there is no enhance to pay for.</summary>
    public int enhanceGold = -1;

    public EnhanceCardDetail()
    {
    }
}
