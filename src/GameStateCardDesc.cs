using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The chosen faction's leader card, described before the choice is made: the faction's name,
/// the card, its name, HP, ATK and skill. GameStateFaction pushes it with the FactionInfo of the
/// faction picked. Confirming chooses that faction for the tutorial (GameStateFTE.FTESelectRace,
/// which loads the faction's tutorial replies) and goes home, where the tutorial goes on; going
/// back returns to the faction selection.
/// </summary>
public class GameStateCardDesc : GameState
{
    public const string StateName = "CardDesc";

    public const string DataStore_CardDesc = "DataStore_CardDesc";

    private GameStateFaction.FactionInfo faction;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    protected override void OnEnter(object data)
    {
        faction = data as GameStateFaction.FactionInfo;
        if (faction == null)
        {
            PopState();
            return;
        }
        CreateDataStoreClass<GameStateFaction.FactionInfo>(DataStore_CardDesc);
        GameState.GetDataStore(DataStore_CardDesc).SetValue(string.Empty, faction);

        UIScreen screen = CreateScreen(StateName);
        screen.GetUINode("ID_FactionName").SetData(faction.factionName);
        UIDataLinkFigure.Link(screen.GetUINode("ID_Card"), DataStore_CardDesc, "card", 0, 1.3f, 1.3f);
        DeckItemVO card = faction.card;
        if (card != null)
        {
            screen.GetUINode("ID_CardName").SetData(StringUtil.GetString("card.name." + card.id));
            screen.GetUINode("ID_HP").SetData(card.HP);
            screen.GetUINode("ID_ATK").SetData(card.ATK);
            screen.GetUINode("ID_SkillName").SetData(StringUtil.GetString("skill.name." + card.skillId));
            screen.GetUINode("ID_SkillDesc").SetData(StringUtil.GetString("skill.desc." + card.skillId));
        }
        UIEventListener.Get(screen.GetUINode("ID_OK").gameObject).onClick = OnConfirm;
        UIEventListener.Get(screen.GetUINode("ID_Back").gameObject).onClick = OnBack;
        PushScreen(screen, 10);
    }

    protected override void OnShow()
    {
        ActiveState("Background", "Art/Common/background/common_bg");
        DisableState("menu");
    }

    protected override void OnLeave()
    {
        DeleteDataStore(DataStore_CardDesc);
        faction = null;
    }

    /// <summary>
    /// The faction's id is the tutorial's race; the tutorial's first stage starts at home.
    /// </summary>
    private void OnConfirm(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GameStateFTE.FTESelectRace = faction.factionID;
        GotoState("chrome", null, true);
    }

    private void OnBack(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        PopState();
    }
}
