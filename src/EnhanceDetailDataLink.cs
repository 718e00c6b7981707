using FC.UI;

/// <summary>
/// The enhance screen's preview panel, bound to an EnhanceCardDetail store: the base card slot
/// (a card portrait of mainInfo, which can be dragged away) and the level, HP, ATK, exp and gold
/// of the enhance. The slot's card events (Event_OnClickCard, Event_OnDragStartCard,
/// Event_OnDropCard with the card's GameObject) come out of this link's actions.
/// </summary>
public class EnhanceDetailDataLink : EnhanceValuesDataLink
{
    private UILabel mGold;

    /// <summary>Links the screen's preview panel to the store (its root).</summary>
    public static EnhanceDetailDataLink DataLink(UIScreen screen, string dsID)
    {
        EnhanceDetailDataLink link = Attach<EnhanceDetailDataLink>(screen, "EnhanceCard_");
        link.mGold = screen.GetUINode("EnhanceCard_Gold") as UILabel;

        UINode baseCard = screen.GetUINode("EnhanceCard_BaseCard");
        if (baseCard != null)
        {
            // The slot's portrait reports its card events through this link's actions; they are
            // shared before the portrait first syncs.
            UIDataLinkPortrait portrait = baseCard.GetComponent<UIDataLinkPortrait>();
            if (portrait == null)
            {
                portrait = baseCard.gameObject.AddComponent<UIDataLinkPortrait>();
            }
            portrait.actions = link.actions;
            UIDataLinkPortrait.Link(baseCard, dsID, "mainInfo");
        }

        link.LinkStore(dsID);
        return link;
    }

    /// <summary>Fills the values; with no detail (or none to show) the fields are blank.</summary>
    public override void OnDataChanged(object data)
    {
        EnhanceCardDetail detail = data as EnhanceCardDetail;
        if (detail == null)
        {
            detail = new EnhanceCardDetail();
        }
        SetText(mGold, detail.enhanceGold >= 0 ? detail.enhanceGold.ToString() : string.Empty);
        SetValues(detail.enhanceLv, detail.enhanceHp, detail.enhanceAtk,
            detail.enhanceExp >= 0 ? detail.enhanceExp + "%" : string.Empty,
            detail.enhanceExp > 0 ? detail.enhanceExp / 100f : 0f);
    }
}
