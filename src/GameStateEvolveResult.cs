using FC.State;
using FC.UI;

/// <summary>
/// The evolved card after the evolve animation: its figure, name, level, HP, ATK and evolve
/// level. GameStateEvolveAnimation puts it in its own place with the EvolveResultData; the menu
/// leads back to the evolve screen. The twin of GameStateEnhanceResult.
/// </summary>
public class GameStateEvolveResult : GameState
{
    /// <summary>
    /// An evolve's outcome: the two cards evolved together and the card they became. Bound to
    /// the evolve animation's store and to this screen's.
    /// </summary>
    public class EvolveResultData
    {
        public DeckItemVO fatherCard;

        public DeckItemVO motherCard;

        public DeckItemVO newCard;

        public EvolveResultData()
        {
        }

        public EvolveResultData(DeckItemVO father, DeckItemVO mother, DeckItemVO evolved)
        {
            fatherCard = father;
            motherCard = mother;
            newCard = evolved;
        }
    }

    public const string StateName = "evolveResult";

    public const string DataStore_EvolveResult = "DataStoreEvolveResult";

    private EvolveResultData resultData;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    private void RegisterDataStore()
    {
        CreateDataStoreClass<EvolveResultData>(DataStore_EvolveResult);
    }

    private void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_EvolveResult);
    }

    protected override void OnEnter(object data)
    {
        // The store must exist before the links below bind to it.
        RegisterDataStore();
        resultData = data as EvolveResultData;
        GameState.GetDataStore(DataStore_EvolveResult).SetValue(string.Empty, resultData);

        UIScreen screen = CreateScreen(StateName);
        UIDataLinkFigure.Link(screen.GetUINode("ID_Card"), DataStore_EvolveResult, "newCard", 0, 1.3f, 1.3f);
        DeckItemVO card = resultData != null ? resultData.newCard : null;
        if (card != null)
        {
            screen.GetUINode("ID_Name").SetData(StringUtil.GetString("card.name." + card.id));
            screen.GetUINode("ID_Level").SetData(card.level + "/" + card.maxLevel);
            screen.GetUINode("ID_HP").SetData(card.HP);
            screen.GetUINode("ID_ATK").SetData(card.ATK);
            screen.GetUINode("evolveLevel").SetData(card.evolveLevel + "/" + card.maxEvolveLevel);
        }
        SetMenuAndBg();
        PushScreen(screen, 10);
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        resultData = null;
    }

    /// <summary>
    /// Menu and background are shared states, so they are set again when this state is on top
    /// again after another one covered it.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        SetMenuAndBg();
    }

    private void SetMenuAndBg()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("back", "sidebar.common.back", "GotoEvolveCard");
        menuData.bShowBuyGems = false;
        GameState.ActiveState("menu", menuData, true);
        GameState.ActiveState("Background", "Art/Common/background/common_bg");
    }
}
