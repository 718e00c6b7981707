using FC.UI;

/// <summary>
/// What the enhance screen's preview panel (EnhanceDetailDataLink) and the enhance result screen
/// (EnhanceResultDataLink) have in common: a link on the screen's root bound to the whole store,
/// and the card's level, HP, ATK and exp (label and bar), found by the screen's name prefix
/// ("EnhanceCard_Lv", "EnhanceResult_Lv" ...).
/// </summary>
public abstract class EnhanceValuesDataLink : UIDataLink
{
    private UILabel mLv;
    private UILabel mHp;
    private UILabel mAtk;
    private UILabel mExp;
    private UIProgressBar mExpBar;

    /// <summary>
    /// The screen's link of that type (added when it has none), with its value nodes found by the
    /// prefix; it is bound to the store afterwards, with LinkStore.
    /// </summary>
    protected static T Attach<T>(UIScreen screen, string prefix) where T : EnhanceValuesDataLink
    {
        T link = screen.GetComponent<T>();
        if (link == null)
        {
            link = screen.gameObject.AddComponent<T>();
        }
        link.node_ = screen;
        link.mLv = screen.GetUINode(prefix + "Lv") as UILabel;
        link.mHp = screen.GetUINode(prefix + "Hp") as UILabel;
        link.mAtk = screen.GetUINode(prefix + "Atk") as UILabel;
        link.mExp = screen.GetUINode(prefix + "Exp") as UILabel;
        link.mExpBar = screen.GetUINode(prefix + "ExpBar") as UIProgressBar;
        return link;
    }

    /// <summary>Binds the link to the store (its root) and shows what it holds.</summary>
    protected void LinkStore(string dsID)
    {
        dataStoreID = dsID;
        dataPath = string.Empty;
        Sync();
    }

    /// <summary>Shows the level, HP, ATK and exp texts, and the exp bar at progress (0 to 1).</summary>
    protected void SetValues(string lv, string hp, string atk, string exp, float progress)
    {
        SetText(mLv, lv);
        SetText(mHp, hp);
        SetText(mAtk, atk);
        SetText(mExp, exp);
        if (mExpBar != null)
        {
            mExpBar.SetProgress(progress);
        }
    }

    /// <summary>Sets the label's text (null shows as empty) when the screen has the label.</summary>
    protected static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text ?? string.Empty;
        }
    }
}
