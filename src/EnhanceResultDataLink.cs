using FC.UI;

/// <summary>
/// The enhance result screen, bound to a GameStateEnhanceResult.EnhanceResultData store: the
/// enhanced card (a portrait of newCard), its level, HP and ATK before and after with the gain
/// in colour markup, its exp towards the next level and the number of cards fed to it.
/// </summary>
public class EnhanceResultDataLink : EnhanceValuesDataLink
{
    private UILabel mCount;

    /// <summary>Links the result screen to the store (its root).</summary>
    public static EnhanceResultDataLink DataLink(UIScreen screen, string dsID)
    {
        EnhanceResultDataLink link = Attach<EnhanceResultDataLink>(screen, "EnhanceResult_");
        link.mCount = screen.GetUINode("EnhanceResult_Count") as UILabel;

        UINode card = screen.GetUINode("EnhanceResult_Card");
        if (card != null)
        {
            UIDataLinkPortrait.Link(card, dsID, "newCard");
        }

        link.LinkStore(dsID);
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
            SetText(mCount, string.Empty);
            SetValues(string.Empty, string.Empty, string.Empty, string.Empty, 0f);
            return;
        }
        DeckItemVO oldCard = result.oldCard;
        DeckItemVO newCard = result.newCard;
        SetText(mCount, result.selectedCardsCount.ToString());
        // EnhanceResultData.exp divides by the card's EXP, so a card without one shows 0.
        int exp = newCard.EXP != 0 ? result.exp : 0;
        SetValues(Gain(oldCard.level, newCard.level), Gain(oldCard.HP, newCard.HP), Gain(oldCard.ATK, newCard.ATK), exp + "%", exp / 100f);
    }

    private static string Gain(int before, int after)
    {
        return "[FFFFFF]" + before + "[-][00FF00]+" + (after - before);
    }
}
