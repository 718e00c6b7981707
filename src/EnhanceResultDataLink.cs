using FC.UI;

/// <summary>
/// The enhance result screen, bound to a GameStateEnhanceResult.EnhanceResultData store: the
/// enhanced card (a portrait of newCard), its level, HP and ATK before and after with the gain
/// in colour markup, its exp towards the next level and the number of cards fed to it.
/// </summary>
public class EnhanceResultDataLink : UIDataLink
{
    private UILabel mLv;
    private UILabel mHp;
    private UILabel mAtk;
    private UILabel mExp;
    private UIProgressBar mExpBar;
    private UILabel mCount;

    /// <summary>Links the result screen to the store (its root).</summary>
    public static EnhanceResultDataLink DataLink(UIScreen screen, string dsID)
    {
        EnhanceResultDataLink link = screen.GetComponent<EnhanceResultDataLink>();
        if (link == null)
        {
            link = screen.gameObject.AddComponent<EnhanceResultDataLink>();
        }
        link.node_ = screen;
        link.mLv = screen.GetUINode("EnhanceResult_Lv") as UILabel;
        link.mHp = screen.GetUINode("EnhanceResult_Hp") as UILabel;
        link.mAtk = screen.GetUINode("EnhanceResult_Atk") as UILabel;
        link.mExp = screen.GetUINode("EnhanceResult_Exp") as UILabel;
        link.mExpBar = screen.GetUINode("EnhanceResult_ExpBar") as UIProgressBar;
        link.mCount = screen.GetUINode("EnhanceResult_Count") as UILabel;

        UINode card = screen.GetUINode("EnhanceResult_Card");
        if (card != null)
        {
            UIDataLinkPortrait.Link(card, dsID, "newCard");
        }

        link.dataStoreID = dsID;
        link.dataPath = string.Empty;
        link.Sync();
        return link;
    }

    /// <summary>
    /// Shows the result; each value reads "old[-]+gain" in the preview's markup, e.g. level 10 to
    /// 13 gives "[FFFFFF]10[-][00FF00]+3". Without both cards the fields are blank.
    /// </summary>
    public override void OnDataChanged(object data)
    {
        GameStateEnhanceResult.EnhanceResultData result = data as GameStateEnhanceResult.EnhanceResultData;
        if (result == null || result.newCard == null || result.oldCard == null)
        {
            SetText(mLv, string.Empty);
            SetText(mHp, string.Empty);
            SetText(mAtk, string.Empty);
            SetText(mExp, string.Empty);
            SetText(mCount, string.Empty);
            if (mExpBar != null)
            {
                mExpBar.SetProgress(0f);
            }
            return;
        }
        DeckItemVO oldCard = result.oldCard;
        DeckItemVO newCard = result.newCard;
        SetText(mLv, Gain(oldCard.level, newCard.level));
        SetText(mHp, Gain(oldCard.HP, newCard.HP));
        SetText(mAtk, Gain(oldCard.ATK, newCard.ATK));
        SetText(mCount, result.selectedCardsCount.ToString());
        // EnhanceResultData.exp divides by the card's EXP, so a card without one shows 0.
        int exp = newCard.EXP != 0 ? result.exp : 0;
        SetText(mExp, exp + "%");
        if (mExpBar != null)
        {
            mExpBar.SetProgress(exp / 100f);
        }
    }

    private static string Gain(int before, int after)
    {
        return "[FFFFFF]" + before + "[-][00FF00]+" + (after - before);
    }

    private static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text ?? string.Empty;
        }
    }
}
