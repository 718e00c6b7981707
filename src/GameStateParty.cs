/*
 * Runs the main party screen. On entry it gets the deck table for the chosen party type from
 * DeckProxy, derives squad stats and team bonuses through PartyData, and publishes them into four
 * named data stores that the screen's data links bind to. Card drops rewrite the column order
 * through DeckProxy and republish the stores. The home button, the quest and arena tabs and the
 * upgrade, save and back menu items all call SaveDeck with a callback, so their navigation or tab
 * switch runs as the save's continuation. The stores are created on enter and deleted on leave.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

using FC.State;
using FC.UI;
using FC.DS;
using FC;
using View;

public class GameStateParty : GameStateBaseParty {
    public const string StateName = "MainParty";

    /// <summary>
    /// Keys of the stores created in RegisterDataStore. The links in InitScreen bind by the same
    /// strings, so changing a key on one side alone breaks the binding.
    /// </summary>
    public const string DataStore_PartyTeamBonus = "DataStore_PartyTeamBouns";
    public const string DataStore_PartyTableData = "DataStore_PartyTableData";
    public const string DataStore_PartySquadInfoData = "DataStore_PartySquadInfoData";
    public const string DataStore_DeckTopInfo = "DataStore_DeckTopInfo";

    /// <summary>
    /// Built once, on the first InitDataStore, and reused afterwards. Its table data, squad list
    /// and bonuses are the values the stores hold.
    /// </summary>
    PartyData partyData;

    DeckTableDataLink deckTableDataLink;

    /// <summary>
    /// Replaced by a new, empty instance on each SetTopInfo.
    /// </summary>
    DeckTopInfoDataLink.DeckTopInfoData deckTopInfoData;

    private UIButtonSliced[] buttons;
    /// <summary>
    /// Tab sprites in quest, arena order. SetButtonState compares each index with the integer value
    /// of the current party type, so this order must follow that enumeration's values.
    /// </summary>
    private UIButtonSliced[] buttonsSliceSprites;

    public GameStateParty() {
    }

    public override string id { get { return StateName; } }

    public override void Initialize() {
    }

    public override void Dispose() {
        base.Dispose();
    }

    protected override void RegisterDataStore() {
        CreateDataStoreClass<List<ComboItemVO>>(DataStore_PartyTeamBonus);
        CreateDataStoreClass<DeckTableData>(DataStore_PartyTableData);
        CreateDataStoreClass<List<SquadInfoData>>(DataStore_PartySquadInfoData);
        CreateDataStoreClass<DeckTopInfoDataLink.DeckTopInfoData>(DataStore_DeckTopInfo);
    }

    protected override void UnRegisterDataStore() {
        DeleteDataStore(DataStore_PartyTeamBonus);
        DeleteDataStore(DataStore_PartyTableData);
        DeleteDataStore(DataStore_PartySquadInfoData);
        DeleteDataStore(DataStore_DeckTopInfo);
    }

    /// <summary>
    /// When resetData is true, DeckProxy rebuilds its data for the given type. Otherwise the
    /// proxy's current deck is shown as it is, for example after SaveParty's Load has switched
    /// profiles. The stores must already exist, from RegisterDataStore.
    /// </summary>
    private void InitDataStore(bool resetData, DeckProxy.PartyType type = DeckProxy.PartyType.QUEST) {
        if (resetData) {
            DeckProxy.GetInstance().InitData(type);
        }
        if (partyData == null) {
            partyData = new PartyData();
            partyData.Init();
        }

        // The table is read first because the squad info on the next line is derived from its
        // tableData.
        partyData.cardTableData = DeckProxy.GetInstance().GetDeckTableData();

        partyData.SetSquadInfo(partyData.cardTableData.tableData);
        partyData.SetTeamBonus(true);     

        // These values are what the table, squad list and team bonus links bound in InitScreen
        // read.
        GameState.GetDataStore(DataStore_PartySquadInfoData).SetValue(string.Empty, partyData.squadInfoList);
        GameState.GetDataStore(DataStore_PartyTableData).SetValue(string.Empty, partyData.cardTableData);
        GameState.GetDataStore(DataStore_PartyTeamBonus).SetValue(string.Empty, partyData.teamBonuses);

        SetTopInfo();
    }

    private void SetTopInfo() {
        deckTopInfoData = new DeckTopInfoDataLink.DeckTopInfoData();
        GameState.GetDataStore(DataStore_DeckTopInfo).SetValue(string.Empty, deckTopInfoData);
    }

    /// <summary>
    /// Entering with null builds a default PartyParam that takes its party type from DeckProxy.
    /// Stores are registered and filled before the screen is created, so the links bound in
    /// InitScreen find data at once.
    /// </summary>
    protected override void OnEnter(object data) {
        PartyParam param = null;
        if (data != null) {
            // data must be a PartyParam or null, because any other type makes this cast throw.
            param = (PartyParam)data;
        }
        if (param == null) {
            param = new PartyParam();
            param.curPartyType = DeckProxy.GetInstance().GetCurPartyType();
        }

        RegisterDataStore();

        InitDataStore(param.resetData, param.curPartyType);

        this.party = base.CreateScreen(this.id);
        InitScreen(this.party);
        base.PushScreen(this.party, 10);
    }

    /// <summary>
    /// The menu is rebuilt every time this state is shown. This restores it after SaveParty or
    /// TeamBonus has disabled it.
    /// </summary>
    protected override void OnShow() {
        base.OnShow();
        this.SetMenuAndBg();
    }

    protected override void InitScreen(UIScreen screen) {
        UINode deckListNode = screen.GetUINode("MainParty_DeckTable");
        // The table link raises card events. Every handler below recovers the column from the
        // listener parameter of the event's object and ignores objects that carry none.
        deckTableDataLink = DeckTableDataLink.Link(deckListNode, DataStore_PartyTableData, "tableData", string.Empty);
        deckTableDataLink.actions.On<GameObject>("Event_OnClickCard", this.ShowCardDetail);
        deckTableDataLink.actions.On<GameObject>("Event_OnDragStartCard", this.OnDragStartColumn);
        deckTableDataLink.actions.On<GameObject>("Event_OnDropCard", this.OnDropColumn);
        deckTableDataLink.actions.On<GameObject, Vector2>("Event_OnDragingCard", this.OnDragingColumn);


        UINode squadListNode = screen.GetUINode("SquadInfoList");
        UICustomListLink.Link<SquadInfoDataLink>(squadListNode, DataStore_PartySquadInfoData, string.Empty);


        UINode topPanel = screen.GetUINode("TopPanel");
        DeckTopInfoDataLink.Link(topPanel, DataStore_DeckTopInfo, string.Empty, DeckTopInfoDataLink.TopInfoType.PARTY);

        UINode homeBtn = screen.GetUINode("Home");
        // The home button saves the deck first, then goes to chrome.
        UIEventListener.Get(homeBtn.gameObject).onClick = this.SaveDeckGoToChrome;
        

        UINode teamBonus = screen.GetUINode("TeamBuff");
        UICustomListLink.Link<ComboItemDatalink>(teamBonus, DataStore_PartyTeamBonus, string.Empty);

        UIButtonSliced questGroupButton = screen.GetUINode("questButton") as UIButtonSliced;
        UIButtonSliced questSpr = screen.GetUINode("quest") as UIButtonSliced;
        UIEventListener.Get(questGroupButton.gameObject).onClick = this.SaveDeckShowQuestParty;

        UIButtonSliced arenaGroupButton = screen.GetUINode("arenaButton") as UIButtonSliced;
        UIButtonSliced arenaSpr = screen.GetUINode("arena") as UIButtonSliced;
        UIEventListener.Get(arenaGroupButton.gameObject).onClick = this.SaveDeckShowArenaParty;

        //init buttonsState
        buttons = new UIButtonSliced[2];
        buttons[0] = questGroupButton;
        buttons[1] = arenaGroupButton;

        buttonsSliceSprites = new UIButtonSliced[2];
        buttonsSliceSprites[0] = questSpr;
        buttonsSliceSprites[1] = arenaSpr;

        // Sets the initial tab look from the party type just loaded.
        SetButtonState();
    }

    /// <summary>
    /// The tab matching the current party type gets its hover slice and the other tab gets its
    /// disabled slice.
    /// </summary>
    private void SetButtonState() {
        for (int i = 0, count = buttonsSliceSprites.Length; i < count; ++i) {
            if(i == (int)DeckProxy.GetInstance().GetCurPartyType()){
                buttonsSliceSprites[i].slicedData = buttonsSliceSprites[i].hoverSliceData;
            } else {
                buttonsSliceSprites[i].slicedData = buttonsSliceSprites[i].disableSliceData;
            }
        }
    }

    /// <summary>
    /// Deleting the stores here pairs with RegisterDataStore in OnEnter, so a later entry can
    /// create them again.
    /// </summary>
    protected override void OnLeave() {
        UnRegisterDataStore();
        base.ClearScreens();
    }

    /// <summary>
    /// The upgrade, save and back items each route through SaveDeck before they navigate. Buy-gems
    /// is shown in the menu.
    /// </summary>
    private void SetMenuAndBg() {
        GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
        menu.AddMenuItem("editParty", "deck.editButton.text", "GotoPartyEdit", null, false, false, false);
        menu.AddMenuItem("upgrade", "sidebar.chrome.upgrade", string.Empty, SaveDeckGotoUpgrade, false, false, false);
        menu.AddMenuItem("saveParty", "sidebar.deck.save", string.Empty, SaveDeckGoToSaveParty, false, false, false);
        menu.AddMenuItem("back", "sidebar.common.back", string.Empty, this.Back, false, false, false);
        menu.bShowBuyGems = true;
        GameState.ActiveState("menu", menu, true);
    }

    public void OnDragStartColumn(GameObject go) {
        DeckColumnItemDataLink column = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (column != null) {
            SoundHelper.PlaySFX("UI/Piece/PickUp", 1);
            column.OnDragStartColumn();            
        }
    }

    /// <summary>
    /// Once the column has finished its drop, SwitchColumn reads the resulting order.
    /// </summary>
    public void OnDropColumn(GameObject go) {
        DeckColumnItemDataLink column = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (column == null) {
            return;
        }
        SoundHelper.PlaySFX("UI/Piece/Place", 1);
        column.OnDropColumn();
        SwitchColumn();
    }

    /// <summary>
    /// Reads the deck ids in their new on-screen order and has DeckProxy rebuild the table from
    /// them. It then recomputes the squad info from the new table and republishes both stores, so
    /// the squad panel follows the drag.
    /// </summary>
    private void SwitchColumn() {
        string[] curDeckIds = deckTableDataLink.GetCurDeckIds();        
        DeckProxy.GetInstance().InitTableData(curDeckIds);

        partyData.cardTableData = DeckProxy.GetInstance().GetDeckTableData();
        partyData.SetSquadInfo(partyData.cardTableData.tableData);

        GameState.GetDataStore(DataStore_PartySquadInfoData).SetValue(string.Empty, partyData.squadInfoList);
        GameState.GetDataStore(DataStore_PartyTableData).SetValue(string.Empty, partyData.cardTableData);
    }

    private void Back(GameStateMenu.MenuDataItem item) {
        SaveDeck(Pop);
    }

    /// <summary>
    /// After popping, if chrome or no state is on top, GotoChrome runs so the user lands on chrome.
    /// </summary>
    private void Pop() {
        base.PopState();

        if (base.GetTopStateName().Equals("chrome") || string.IsNullOrEmpty(base.GetTopStateName())) {
            GotoChrome();
        }
    }

    private void SaveDeckGoToSaveParty(GameStateMenu.MenuDataItem item) {
        SaveDeck(GoToSaveParty);
    }

    /// <summary>
    /// Saving parties is gated by GDSUtil. When it is locked, a confirm dialog with only OK shows
    /// the unlock text, with the required level inserted.
    /// </summary>
    private void GoToSaveParty() {

        bool can = GDSUtil.gds_CanSaveParty();
        if (can) {
            GameState.GotoState("SaveParty", null, false);
        } else {
            int level = GDSUtil.gds_CanSavePartyLevel();
            string info = StringUtil.GetString("common.unlock.info", level);

            ConfirmDialogeData data = new ConfirmDialogeData(info, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
            GameState.PushState("confirmDialoge", data);
        }

        
    }

    private void SaveDeckGoToChrome(GameObject obj) {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        SaveDeck(GotoChrome);
    }

    private void SaveDeckGotoUpgrade(GameStateMenu.MenuDataItem item) {
        SaveDeck(GoToUpgrade);
    }

    private void GoToUpgrade() {
        GameState.GotoState("enhanceCard", null, false);
    }

    /// <summary>
    /// The tap sound plays after SaveDeck has been called. The tab switch itself runs as the save's
    /// callback.
    /// </summary>
    private void SaveDeckShowQuestParty(GameObject obj) {
        SaveDeck(ShowQuestParty);
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
    }

    /// <summary>
    /// Resets the proxy for QUEST and republishes the stores. SetButtonState runs afterwards so it
    /// reads the proxy's party type after the switch.
    /// </summary>
    private void ShowQuestParty() {
        InitDataStore(true, DeckProxy.PartyType.QUEST);
        SetButtonState();
    }

    private void ShowArenaParty() {
        InitDataStore(true, DeckProxy.PartyType.ARENA);
        SetButtonState();
    }

    private void SaveDeckShowArenaParty(GameObject obj) {
        SaveDeck(ShowArenaParty);
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
    }

    public void OnDragingColumn(GameObject go, Vector2 delta) {
        DeckColumnItemDataLink column = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (column == null) {
            return;
        }
        column.OnDragingColumn(delta);
    }

    /// <summary>
    /// A column holding a card opens that card's profile. An empty column opens EditParty with that
    /// column's index.
    /// </summary>
    public void ShowCardDetail(GameObject go) {
        DeckColumnItemDataLink column = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if(column != null && column.GetData() != null) {
            if (column.GetData().cardData != null) {
                GameStateCardProfile.ShowCardProfile(new CardProfileData { item = column.GetData().cardData });

            } else {
                GameState.GotoState("EditParty", column.GetData().columnIndex);
            }
        }
    }
}
