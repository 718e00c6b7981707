using FC.UI;

/// <summary>
/// The enhance screen's preview panel, bound to an EnhanceCardDetail store: the base card slot
/// (a card portrait of mainInfo, which can be dragged away) and the level, HP, ATK, exp and gold
/// of the enhance. The slot's card events (Event_OnClickCard, Event_OnDragStartCard,
/// Event_OnDropCard with the card's GameObject) come out of this link's actions.
/// </summary>
public class EnhanceDetailDataLink : UIDataLink
{
    private UILabel mLv;
    private UILabel mHp;
    private UILabel mAtk;
    private UILabel mExp;
    private UIProgressBar mExpBar;
    private UILabel mGold;

    /// <summary>Links the screen's preview panel to the store (its root).</summary>
    public static EnhanceDetailDataLink DataLink(UIScreen screen, string dsID)
    {
        EnhanceDetailDataLink link = screen.GetComponent<EnhanceDetailDataLink>();
        if (link == null)
        {
            link = screen.gameObject.AddComponent<EnhanceDetailDataLink>();
        }
        link.node_ = screen;
        link.mLv = screen.GetUINode("EnhanceCard_Lv") as UILabel;
        link.mHp = screen.GetUINode("EnhanceCard_Hp") as UILabel;
        link.mAtk = screen.GetUINode("EnhanceCard_Atk") as UILabel;
        link.mExp = screen.GetUINode("EnhanceCard_Exp") as UILabel;
        link.mExpBar = screen.GetUINode("EnhanceCard_ExpBar") as UIProgressBar;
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

        link.dataStoreID = dsID;
        link.dataPath = string.Empty;
        link.Sync();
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
        SetText(mLv, detail.enhanceLv);
        SetText(mHp, detail.enhanceHp);
        SetText(mAtk, detail.enhanceAtk);
        SetText(mGold, detail.enhanceGold >= 0 ? detail.enhanceGold.ToString() : string.Empty);
        SetText(mExp, detail.enhanceExp >= 0 ? detail.enhanceExp + "%" : string.Empty);
        if (mExpBar != null)
        {
            mExpBar.SetProgress(detail.enhanceExp > 0 ? detail.enhanceExp / 100f : 0f);
        }
    }

    private static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text ?? string.Empty;
        }
    }
}
