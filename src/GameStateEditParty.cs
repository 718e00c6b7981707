/*
 * Runs the party editing screen. On entry it creates named data stores and fills them with the
 * deck table, the selected deck column, squad info, top info and a sorted list of cards that are
 * not in the current deck. It then builds the screen, whose UI nodes are linked to those stores by
 * name. Three column buttons switch which deck column is edited. Cards move between the column and
 * the outside list by drag and drop, with the UICursor state carrying the dragged card and
 * deciding whether the drop landed inside the column's collision area. Each completed move
 * republishes the column and list, recalculates squad info, saves the deck table, clears the team
 * rank and refreshes the top info, while PartyData keeps the deck table and one squad info per
 * column.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FC;
using FC.State;
using FC.UI;
using View;
using Debug = FC.Debug;

public class GameStateEditParty : GameStateBaseParty
{
    /// <summary>
    /// Returned by id, which OnEnter passes to CreateScreen, so the screen is created under this
    /// name.
    /// </summary>
    public const string StateName = "EditParty";

    public override string id
    {
        get { return StateName; }
    }

    /// <summary>
    /// These store names are shared by RegisterDataStore, UnRegisterDataStore, every SetValue call
    /// and the Link calls in InitScreen, so a renamed store must be renamed in all of them.
    /// </summary>
    public const string DataStore_DeckTopInfo = "DataStore_DeckTopInfo";

    public const string DataStore_SacrificeCards = "DataStore_SacrificeCards";

    public const string DataStore_DeckColumnInfo = "DataStore_DeckColumnInfo";

    public const string DataStore_SquadInfo = "DataStore_SquadInfo";

    /// <summary>
    /// The cards not in the current deck, shown in the card list. The DataList object is kept for
    /// the life of the state, and only its inner list is replaced in InitSacrificeCards.
    /// </summary>
    private DataList<DeckItemVO> sacrificeCards = new DataList<DeckItemVO>();

    private DeckTopInfoDataLink.DeckTopInfoData deckTopInfoData;

    private PartyData partyData;

    private DeckColumnData deckColumnData;

    private SquadInfoData squadInfoData;

    /// <summary>
    /// The deck column being edited, 0 to 2 for the three buttons built in InitScreen. It comes
    /// from OnEnter data or from the clicked column button.
    /// </summary>
    private int columnIndex;

    private DeckColumnDataLink deckColumnDataLink;

    private UIPanel cardListDragPanel;

    private List<UINode> buttonNode;

    /// <summary>
    /// Holds a list card's event handler while that card is dragged. SetCursor stores it here and
    /// ClearCursor puts it back, so only one list drag at a time can be tracked.
    /// </summary>
    private UINode eventHander;
    private GameStateUICursor uiCursor;

    private UINode sortPanel;
    /// <summary>
    /// Sort property and direction of the card list. An empty prop means the default
    /// star-descending sort, and OnEnter empties it, so a sort choice does not survive leaving the
    /// state.
    /// </summary>
    private string prop = string.Empty;
    private bool desc = true;

    public GameStateEditParty()
    {
    }

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Creates the stores that InitDataStore fills and InitScreen links to, so it must run before
    /// both of them.
    /// </summary>
    protected override void RegisterDataStore()
    {
        this.CreateDataStoreClass<List<SortOptionItemDataLink.SortOptionItem>>("DataStore_SortOptions");
        this.CreateDataStoreClass<DataList<DeckItemVO>>(DataStore_SacrificeCards);

        this.CreateDataStoreClass<DeckTopInfoDataLink.DeckTopInfoData>(DataStore_DeckTopInfo);
        this.CreateDataStoreClass<DeckColumnData>(DataStore_DeckColumnInfo);
        this.CreateDataStoreClass<SquadInfoData>(DataStore_SquadInfo);
    }

    /// <summary>
    /// Deletes the same five stores that RegisterDataStore creates; it is called from OnLeave.
    /// </summary>
    protected override void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_SacrificeCards);
        DeleteDataStore(DataStore_DeckTopInfo);
        DeleteDataStore(DataStore_DeckColumnInfo);
        DeleteDataStore(DataStore_SquadInfo);
        DeleteDataStore("DataStore_SortOptions");
    }

    /// <summary>
    /// Fills every store before the screen exists, so the links made in InitScreen find data
    /// already present.
    /// </summary>
    protected override void InitDataStore()
    {
        SetTopInfo();
        InitSacrificeCards();
        InitPartyData();
        GameState.GetDataStore("DataStore_SortOptions").SetValue(string.Empty, SortOptionItemDataLink.GetSortOptions());
    }

    private void InitPartyData()
    {
        // partyData is built once per state object and kept across entries; only its table data
        // and squad info are refreshed each time.
        if (partyData == null)
        {
            partyData = new PartyData();
            partyData.Init();
        }

        // Takes the current deck table on every entry and recalculates squad info for each of its
        // columns before the selected column is published.
        partyData.cardTableData = DeckProxy.GetInstance().GetDeckTableData();
        partyData.SetSquadInfo(partyData.cardTableData.tableData);

        InitColumnData();
    }

    private void InitColumnData()
    {
        // If columnIndex is at or past the number of columns, GetDeckColunmData returns null and
        // null is published to the store.
        deckColumnData = partyData.GetDeckColunmData(columnIndex);
        squadInfoData = partyData.GetSquadInfoData(columnIndex);
        GameState.GetDataStore(DataStore_DeckColumnInfo).SetValue(string.Empty, deckColumnData);
        GameState.GetDataStore(DataStore_SquadInfo).SetValue(string.Empty, squadInfoData);
    }

    private void InitSacrificeCards()
    {
        if (sacrificeCards != null)
            sacrificeCards.Clear();

        // The old list is replaced by DeckProxy's list of cards outside the current deck.
        sacrificeCards.list = DeckProxy.GetInstance().GetCardsNotInCurDeck();

        // With no sort chosen, the list is sorted by star, descending.
        if (string.IsNullOrEmpty(prop))
            SetSacrificeCards("star", true);
        else
            SetSacrificeCards(prop, desc);
    }

    /// <summary>
    /// Sorts the list in place, republishes the same DataList, then resets the list's panel. During
    /// the first InitDataStore the panel is still null, because InitScreen has not run yet.
    /// </summary>
    protected void SetSacrificeCards(string propStr, bool isDesc)
    {
        DeckProxy.GetInstance().TwiceSort2(sacrificeCards.list, propStr, isDesc);
        GameState.GetDataStore(DataStore_SacrificeCards).SetValue(string.Empty, sacrificeCards);

        if (cardListDragPanel != null)
            cardListDragPanel.Reset();
    }

    private void SetTopInfo()
    {
        // A new object is made on each call, so every call publishes fresh top info. It runs on
        // entry and after each completed drop.
        deckTopInfoData = new DeckTopInfoDataLink.DeckTopInfoData();
        GameState.GetDataStore(DataStore_DeckTopInfo).SetValue(string.Empty, deckTopInfoData);
    }

    protected override void OnEnter(System.Object data)
    {
        // Defaults to column 0. Non-null data must be a boxed int, or the cast throws.
        columnIndex = 0;
        if (data != null)
            columnIndex = (int)data;

        prop = string.Empty;

        // The stores are registered and filled before the screen is created, because InitScreen
        // links its nodes to them by name.
        RegisterDataStore();
        InitDataStore();

        party = CreateScreen(id);

        InitScreen(party);

        PushScreen(party, 10);

        // Every drag handler uses uiCursor. SetMenuAndBg activates the UICursor state on show, and
        // OnLeave disables it.
        uiCursor =GetState("UICursor") as GameStateUICursor;
    }

    protected override void OnShow()
    {
        base.OnShow();

        SetMenuAndBg();

        // Multi-touch stays off while the state is shown; OnLeave turns it back on.
        Input.multiTouchEnabled = false;
    }

    protected override void InitScreen(UIScreen screen)
    {
        UINode topPanel = screen.GetUINode("TopPanel");
        DeckTopInfoDataLink.Link(topPanel, DataStore_DeckTopInfo, string.Empty, DeckTopInfoDataLink.TopInfoType.PARTY);

        UINode buttonQite = screen.GetUINode("Home");
        UIEventListener.Get(buttonQite.gameObject).onClick = SaveDeckGoToChrome;

        UINode squadInfo = screen.GetUINode("SquadInfo");
        SquadInfoDataLink.Link(squadInfo, DataStore_SquadInfo, string.Empty, true);

        UINode deckColumn = screen.GetUINode("DeckColumn");
        // The column link raises click, drag-start, drag and drop events for cards in the column,
        // and they are routed to the handlers below.
        deckColumnDataLink = DeckColumnDataLink.Link(deckColumn, DataStore_DeckColumnInfo, "itemDatas", string.Empty, columnIndex, true);
        deckColumnDataLink.actions.On<GameObject>("Event_OnClickCard", ShowColumnCardDetail);
        deckColumnDataLink.actions.On<GameObject>("Event_OnDragStartCard", OnDragStartCard);
        deckColumnDataLink.actions.On<GameObject>("Event_OnDropCard", OnDropCard);
        deckColumnDataLink.actions.On<GameObject, Vector2>("Event_OnDragingCard", OnDragingCard);

        buttonNode = new List<UINode>();
        //设置按钮的click为true
        for (int i = 0; i < 3; i++)
        {
            // The buttons are added in order, so buttonNode[i] is the button for column i. A
            // locked squad gets the disabled look, no clicks, and the lock icon instead of the
            // index icon.
            UINode node = screen.GetUINode("Column" + i);
            UIEventListener.Get(node.gameObject).onClick = SwitchColumn;
            buttonNode.Add(node);

            if (!DeckProxy.GetInstance().IsSquadLocked(i))
            {
                node.SetData("normal");
                node.click = true;
                screen.GetUINode("buttonLock" + i).gameObject.SetActive(false);
                screen.GetUINode("buttonIndex" + i).gameObject.SetActive(true);
            }
            else
            {
                node.SetData("disable");
                node.click = false;
                screen.GetUINode("buttonLock" + i).gameObject.SetActive(true);
                screen.GetUINode("buttonIndex" + i).gameObject.SetActive(false);
            }

            // Applied after the normal or disable look, so the current column shows as selected
            // even when its squad is locked; clicks stay off in that case.
            if (i == columnIndex)
                node.SetData("selected");
        }

        UINode cardList = screen.GetUINode("CardList");
        // List items raise the X-named drag events for cards outside the deck, and each item's
        // listener parameter is the DeckItemVO itself.
        UICustomListLink clLink = UICustomListLink.Link<EditPartyPortraitDataLink>(cardList, DataStore_SacrificeCards, "list");
        clLink.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
        clLink.actions.On<GameObject>("Event_OnDragXStartCard", OnDragStartSacrificeCards);
        clLink.actions.On<GameObject>("Event_OnDropXCard", OnDropSacrificeCards);
        clLink.actions.On<GameObject>("Event_OnDragingXCard", OnDragingSacrificeCard);

        UIScrollBar cardListScrollBar = screen.GetUINode("uiCardListScrollBar") as UIScrollBar;
        cardListScrollBar.SetDocumentTarget(cardList);
        // The parent panel is kept so that SetSacrificeCards can reset it after each re-sort.
        cardListDragPanel = cardList.parent as UIPanel;

        UINode sortOptions = screen.GetUINode("sortOptions");
        UICustomListLink sortOptionDataLb = UICustomListLink.Link<SortOptionItemDataLink>(sortOptions, "DataStore_SortOptions", string.Empty);
        sortOptionDataLb.actions.On<SortOptionItemDataLink>("Event_ItemClick", SortList);

        // The sort panel starts hidden; Sort toggles it.
        sortPanel = screen.GetUINode("sortSelect");
        sortPanel.gameObject.SetActive(false);
    }

    private void SwitchColumn(GameObject indexObj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        UINode node = indexObj.GetComponent<UINode>();
        if (null != node)
        {
            // The column number is the last character of the node id, so "Column2" gives 2. Only
            // single-digit indexes can be read. A failed parse sets columnIndex to 0, because
            // TryParse writes 0 on failure.
            char[] chips = node.id.ToCharArray();
            int.TryParse(chips[chips.Length - 1].ToString(), out this.columnIndex);
        }

        InitColumnData();

        //修改按钮的背景
        for (int i = 0, j = buttonNode.Count; i < j; i++)
        {
            // Selected takes priority over locked; every other button shows normal.
            if (i == columnIndex)
                buttonNode[i].SetData("selected");
            else if (DeckProxy.GetInstance().IsSquadLocked(i))
                buttonNode[i].SetData("disable");
            else
                buttonNode[i].SetData("normal");
        }
    }

    /// <summary>
    /// Skips a card whose gid is already in the list. A card with gid 0 or below never counts as
    /// present, so it can be added more than once.
    /// </summary>
    private void AddSacrificeCard(DeckItemVO vo)
    {
        if (IsSacrificeCard(vo))
            return;

        sacrificeCards.list.Add(vo);
    }

    private void DeleteSacrificeCard(DeckItemVO vo)
    {
        // Removes only the first card with a matching gid. Returning straight after Remove stops
        // the foreach from continuing over a modified list, which would throw.
        foreach (DeckItemVO item in sacrificeCards.list)
        {
            if (item.gid == vo.gid)
            {
                sacrificeCards.list.Remove(item);
                return;
            }
        }
    }

    private bool IsSacrificeCard(DeckItemVO vo)
    {
        foreach (DeckItemVO item in sacrificeCards.list)
        {
            if (item.gid == vo.gid && item.gid > 0)
            {
                return true;
            }
        }
        return false;
    }

    protected override void OnLeave()
    {
        // Deletes the stores, clears the screens and disables the cursor state, undoing OnEnter
        // and OnShow.
        UnRegisterDataStore();
        base.ClearScreens();

        GameState.DisableState("UICursor");
        Input.multiTouchEnabled = true;
    }

    private void SetMenuAndBg()
    {
        GameStateMenu.MenuData data = new GameStateMenu.MenuData();
        // "sort" toggles the sort panel, and "back" saves the deck and then goes to party. The
        // Home button also saves, then goes to GotoChrome.
        data.AddMenuItem("sort", "sidebar.upgrade.sort", string.Empty, Sort);
        data.AddMenuItem("back", "sidebar.common.back", string.Empty, SaveDeckGoToParty);
        data.bShowBuyGems = true;

        GameState.ActiveState("menu", data, true);
        GameState.ActiveState("UICursor", null, true);
        
    }

    private void SaveDeckGoToChrome(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        SaveDeck(GotoChrome);
    }

    private void SaveDeckGoToParty(GameStateMenu.MenuDataItem item)
    {
        SaveDeck(GoToParty);
    }

    private void SaveParty()
    {
        // Saves the edit by calling UpdateItemList on the current deck table; it runs after each
        // completed drop.
        DeckProxy.GetInstance().GetDeckTableData().UpdateItemList();
    }

    private void ShowColumnCardDetail(GameObject obj)
    {
        // Column cells carry their DeckColumnItemDataLink as the listener parameter, and only a
        // cell that holds a card opens the profile.
        DeckColumnItemDataLink itemDataLink = UIEventListener.Get(obj).parameter as DeckColumnItemDataLink;
        if (itemDataLink != null && itemDataLink.GetData() != null && itemDataLink.GetData().cardData != null)
        {
            Debug.Log("ShowColumnCardDetail  " + itemDataLink.GetData().cardData.gid + itemDataLink.GetData().cardData.name);
            CardProfileData cardData = new CardProfileData();
            cardData.item = itemDataLink.GetData().cardData;
            GameState.PushState("CardProfile", cardData);
        }
    }

    public void OnDragStartCard(GameObject go)
    {
        // Puts the column card on the cursor, highlights the column and dims the dragged cell to
        // half alpha; OnDropCard restores full alpha.
        DeckColumnItemDataLink item = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (item != null && item.GetData() != null && item.GetData().cardData != null)
        {
            SoundHelper.PlaySFX("UI/Piece/PickUp");
            uiCursor.SetCardCursor(item.GetData().cardData);
            deckColumnDataLink.ShowHighLight(true);

            if (addRigidbody)
                uiCursor.SetCursorRigidbody();
            item.SetAlpha(0.5f);

            Debug.Log("OnDragStartCard  " + item.GetData().cardData.gid + item.GetData().cardData.name);
        }
    }

    public void OnDropCard(GameObject go)
    {
        DeckColumnItemDataLink item = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (item != null && item.GetData() != null && item.GetData().cardData != null)
        {
            SoundHelper.PlaySFX("UI/Piece/Place");
            item.SetAlpha(1f);
            // ReplaceData runs before the drop position is checked, and any cards it returns are
            // moved to the outside list below.
            List<DeckItemVO> list = deckColumnData.ReplaceData(item.GetData());
            // A drop outside the column area sends the card back to the outside list and empties
            // its cell. For a special card, the cell after it (index + 1) has isFakeData cleared,
            // undoing the placeholder that OnDropSacrificeCards sets on the second slot. itemDatas
            // must have an entry at index + 1.
            if (!uiCursor.UICursorInCollisionArea(deckColumnDataLink.GetCollisionAreaObj()))
            {
                if (item.GetData().IsSpecialCard())
                {
                    int _index = item.GetData().index;
                    DeckColumnItemData data = deckColumnData.itemDatas[_index + 1];
                    data.isFakeData = false;
                }
                AddSacrificeCard(item.GetData().cardData);

                if (string.IsNullOrEmpty(prop))
                    SetSacrificeCards("star", true);
                else
                    SetSacrificeCards(prop, desc);
                // The cell is emptied only after AddSacrificeCard has taken its card.
                item.GetData().cardData = null;

                // 新手引导发送拖拽事件消息
                SendEvent("FTE_Event_Msg", "DropToList");
            }

            if (list != null && list.Count > 0)
            {
                for (int i = 0, j = list.Count; i < j; i++)
                    AddSacrificeCard(list[i]);

                if (string.IsNullOrEmpty(prop))
                    SetSacrificeCards("star", true);
                else
                    SetSacrificeCards(prop, desc);
            }

            // Every drop with a card, inside or outside the area, ends the same way: reset and
            // republish the column, recalculate this column's squad info, save, clear the team
            // rank for the current party type, refresh the top info and clear the cursor.
            deckColumnData.ResetColumnState();
            GameState.GetDataStore(DataStore_DeckColumnInfo).SetValue(string.Empty, deckColumnData);

            squadInfoData = partyData.GetSquadInfoData(columnIndex, true);
            GameState.GetDataStore(DataStore_SquadInfo).SetValue(string.Empty, squadInfoData);

            SaveParty();
            PartyUtil.ClearTeamRank(DeckProxy.GetInstance().GetCurPartyType());
            SetTopInfo();

            uiCursor.ClearCursor();
            deckColumnDataLink.ShowHighLight(false);

            Debug.Log("OnDropCard  ");
        }
    }

    public void OnDragingCard(GameObject go, Vector2 delta)
    {
        DeckColumnItemDataLink item = UIEventListener.Get(go).parameter as DeckColumnItemDataLink;
        if (item != null && item.GetData() != null && item.GetData().cardData != null)
        {
            //刷新highlight状态
            //获取最大区域碰撞值
            float maxCollisionArea = 0;
            // The maximum is taken over every item in the column, colliding or not. Example: if
            // colliding items have areas 0.2 and 0.5, only the 0.5 item is marked and highlighted,
            // and items with equal maximum areas are all marked. Items not in collision are left
            // as they were.
            List<DeckColumnItemDataLink> colItem = deckColumnDataLink.GetItems();
            foreach (DeckColumnItemDataLink tmpItem in colItem)
            {
                if (maxCollisionArea < tmpItem.GetData().collisionArea)
                    maxCollisionArea = tmpItem.GetData().collisionArea;
            }

            foreach (DeckColumnItemDataLink colItem1 in colItem)
            {
                if (colItem1.IsInCollision())
                {
                    if (maxCollisionArea <= colItem1.GetData().collisionArea)
                    {
                        colItem1.GetData().isReplaceSelected = true;
                        colItem1.ShowHighLight(true);
                    }
                    else
                    {
                        colItem1.GetData().isReplaceSelected = false;
                        colItem1.ShowHighLight(false);
                    }
                }
            }
        }
    }

    private void OnDragStartSacrificeCards(GameObject obj)
    {
        // A list item's listener parameter is its DeckItemVO.
        DeckItemVO item = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (item != null)
        {
            SoundHelper.PlaySFX("UI/Piece/PickUp");
            // SetCursor dims the item, detaches its event handler and puts the card on the cursor.
            SetCursor(obj, item);
            deckColumnDataLink.ShowHighLight(true);
        }
        Debug.Log("OnDragStartSacrificeCards card gid ");
    }

    public void OnDragingSacrificeCard(GameObject obj)
    {
        DeckItemVO item = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (item == null) return;

        // Same largest-area rule as OnDragingCard, but it sets isAddSelected instead of
        // isReplaceSelected.
        float maxCollisionArea = 0;
        List<DeckColumnItemDataLink> colItem = deckColumnDataLink.GetItems();
        foreach (DeckColumnItemDataLink tmpItem in colItem)
        {
            if (maxCollisionArea < tmpItem.GetData().collisionArea)
                maxCollisionArea = tmpItem.GetData().collisionArea;
        }

        foreach (DeckColumnItemDataLink item1 in colItem)
        {
            if (item1.IsInCollision())
            {
                if (maxCollisionArea <= item1.GetData().collisionArea)
                {
                    item1.GetData().isAddSelected = true;
                    item1.ShowHighLight(true);
                }
                else
                {
                    item1.GetData().isAddSelected = false;
                    item1.ShowHighLight(false);
                }
            }
        }
    }

    private void OnDropSacrificeCards(GameObject obj)
    {
        DeckItemVO item = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (item == null) return;

        // Both branches clear the cursor first, which gives back the event handler that SetCursor
        // took from the item.
        if (!uiCursor.UICursorInCollisionArea(deckColumnDataLink.GetCollisionAreaObj()))
        {
            ClearCursor(obj);
            deckColumnDataLink.ShowHighLight(false);
            return;
        }
        else
        {
            ClearCursor(obj);
            deckColumnDataLink.ShowHighLight(false);
            // Slots for this kind of card. A special card uses slot[0] for itself and marks
            // slot[1] as a placeholder, so for a special card the list must hold at least two
            // entries.
            List<DeckColumnItemData> slot = deckColumnData.GetAvailableSlot(item.IsSpecialCard());
            // With no free slot, the card stays in the list, the column is reset and a tip dialog
            // is pushed.
            if (slot.Count == 0)
            {
                SoundHelper.PlaySFX("UI/Error");
                deckColumnData.ResetColumnState();
                GameState.GetDataStore(DataStore_DeckColumnInfo).SetValue(string.Empty, deckColumnData);

                string content = StringUtil.GetString("deck.editTip.full");
                ConfirmDialogeData confirmData = new ConfirmDialogeData(content, "Tip", ConfirmDialogeData.ButtonFlag.OK, null);
                GameState.PushState("confirmDialoge", confirmData);
                return;
            }

            //检查挤牌情况
            if (DeckProxy.GetInstance().IsDuplicated(item.baseId))
            {
                // When DeckProxy reports the baseId as duplicated, the drop goes ahead only if the
                // first target slot already holds a card with the same baseId, so that card is
                // swapped out. Otherwise the drop is refused with the duplicated tip.
                if (slot[0] != null && slot[0].cardData != null && slot[0].cardData.baseId == item.baseId)
                {
                    ;
                }
                else
                {
                    SoundHelper.PlaySFX("UI/Error");
                    deckColumnData.ResetColumnState();
                    GameState.GetDataStore(DataStore_DeckColumnInfo).SetValue(string.Empty, deckColumnData);

                    string content = StringUtil.GetString("deck.editTip.duplicated");
                    ConfirmDialogeData confirmData = new ConfirmDialogeData(content, "Tip", ConfirmDialogeData.ButtonFlag.OK, null);
                    GameState.PushState("confirmDialoge", confirmData);
                    return;
                }
            }

            // Every card in the chosen slots goes back to the outside list and its slot is emptied
            // before the new card is placed.
            if (slot != null && slot.Count > 0)
            {
                for (int i = 0, j = slot.Count; i < j; i++)
                {
                    if (slot[i] != null && slot[i].cardData != null)
                    {
                        AddSacrificeCard(slot[i].cardData);
                        slot[i].cardData = null;
                    }
                }
            }

            SoundHelper.PlaySFX("UI/Piece/Place");
            slot[0].SetData(item);
            if (item.IsSpecialCard())
            {
                slot[1].isFakeData = true;
            }
            // Removes the placed card from the outside list by gid; the list is then re-sorted and
            // published.
            DeleteSacrificeCard(item);

            deckColumnData.ResetColumnState();
            GameState.GetDataStore(DataStore_DeckColumnInfo).SetValue(string.Empty, deckColumnData);

            squadInfoData = partyData.GetSquadInfoData(columnIndex, true);
            GameState.GetDataStore(DataStore_SquadInfo).SetValue(string.Empty, squadInfoData);

            if (string.IsNullOrEmpty(prop))
                SetSacrificeCards("star", true);
            else
                SetSacrificeCards(prop, desc);

            // Same save, rank clear and top info refresh as after a column drop.
            SaveParty();
            PartyUtil.ClearTeamRank(DeckProxy.GetInstance().GetCurPartyType());
            SetTopInfo();

            Debug.Log("OnDropSacrificeCards card gid ");

            // 新手引导发送拖拽事件消息
            SendEvent("FTE_Event_Msg", "DropToDeck");
        }
    }

    private void ShowCardDetail(GameObject obj)
    {
        // List items carry the DeckItemVO directly, so it goes straight to the profile state.
        DeckItemVO item = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (item != null)
        {
            Debug.Log("ShowCardDetail  " + item.gid + item.name);
            CardProfileData cardData = new CardProfileData();
            cardData.item = item;
            GameState.PushState("CardProfile", cardData);
        }
    }

    protected void ClearCursor(GameObject obj)
    {
        // If obj has no UINode, nothing is restored and the cursor is not cleared.
        UINode node = obj.GetComponent<UINode>();
        if (node == null) return;
        node.eventHandler = eventHander;
        uiCursor.ClearCursor();
        DataLinkCardBase cardBase = obj.GetComponent<DataLinkCardBase>();
        if (cardBase != null)
            cardBase.SetAlpha(1f);
    }

    protected void SetCursor(GameObject obj, DeckItemVO vo)
    {
        UINode node = obj.GetComponent<UINode>();
        if (node == null) return;
        DataLinkCardBase cardBase = obj.GetComponent<DataLinkCardBase>();
        if (cardBase != null)
            cardBase.SetAlpha(0.5f);
        // The handler is detached for the drag and kept in eventHander for ClearCursor to restore.
        eventHander = node.eventHandler;
        node.eventHandler = null;
        uiCursor.SetCardCursor(vo);

        if (addRigidbody)
            uiCursor.SetCursorRigidbody();
    }
    /// <summary>
    /// Static, so one setting covers every instance; both drag starts read it to decide whether the
    /// cursor gets a rigidbody.
    /// </summary>
    private static bool addRigidbody = true;
    public static void AddRigidbody(bool add)
    {
        addRigidbody = add;
    }
    
    /// <summary>
    /// Stores the chosen prop and direction and lets the option re-sort the list. SetSacrificeCards
    /// then sorts again with TwiceSort2 and republishes, and Sort(null) toggles the panel, which
    /// closes it after a pick.
    /// </summary>
    private void SortList(SortOptionItemDataLink item)
    {
        if (item != null && item.data != null)
        {
            prop = item.data.prop;
            desc = item.data.isDesc;
            item.ReSort(sacrificeCards.list);
            if (string.IsNullOrEmpty(prop))
                SetSacrificeCards("star", true);
            else
                SetSacrificeCards(prop, desc);
            Sort(null);
        }
    }

    private void Sort(GameStateMenu.MenuDataItem item)
    {
        // Toggles based on activeInHierarchy, so if a parent is inactive, the call activates the
        // panel.
        sortPanel.gameObject.SetActive(!sortPanel.gameObject.activeInHierarchy);
    }
}

/// <summary>
/// Keeps the deck table and one SquadInfoData per column. Init must run before GetSquadInfoData or
/// SetSquadInfo, since Init creates the squad list.
/// </summary>
public class PartyData
{
    public DeckTableData cardTableData;

    public List<SquadInfoData> squadInfoList;

    public List<ComboItemVO> teamBonuses;

    public PartyData()
    {

    }

    public void Init()
    {
        cardTableData = DeckProxy.GetInstance().GetDeckTableData();
        squadInfoList = new List<SquadInfoData>();
        // Three entries, one for each column button in GameStateEditParty.
        for (int i = 0; i < 3; i++)
        {
            squadInfoList.Add(new SquadInfoData());
        }
    }

    public DeckColumnData GetDeckColunmData(int index)
    {
        // Returns null when the table or its column list is missing, or when index is at or past
        // the end.
        if (cardTableData != null && cardTableData.tableData != null && index < cardTableData.tableData.Count)
        {
            return cardTableData.tableData[index];
        }

        return null;
    }

    /// <summary>
    /// Uses the same bounds as the getter; an out-of-range index is ignored.
    /// </summary>
    public void SetDeckColumnData(int index, DeckColumnData data)
    {
        if (cardTableData != null && cardTableData.tableData != null && index < cardTableData.tableData.Count)
        {
            cardTableData.tableData[index] = data;
        }
    }

    public SquadInfoData GetSquadInfoData(int index, bool calculate = false)
    {
        if (squadInfoList != null && (index < squadInfoList.Count))
        {
            // With calculate set, the entry is recomputed from tableData[index], so the table must
            // have that column.
            if (calculate)
                squadInfoList[index].Calculate(cardTableData.tableData[index], index);
            return squadInfoList[index];
        }
        return null;
    }

    public void SetSquadInfo(List<DeckColumnData> data)
    {
        // Makes one calculation for each column in data, so data can hold at most as many entries
        // as squadInfoList (three after Init).
        for (int i = 0, j = data.Count; i < j; i++)
        {
            squadInfoList[i].Calculate(data[i], i);
        }
    }

    /// <summary>
    /// Builds the list once and rebuilds it only when reset is true, from six skill calculations in
    /// a fixed order.
    /// </summary>
    public void SetTeamBonus(bool reset)
    {
        if (teamBonuses == null || reset)
        {
            teamBonuses = new List<ComboItemVO>();
            DeckProxy deckProxy = DeckProxy.GetInstance();
            List<SkillVO> skills = new List<SkillVO>();
            skills.Add(deckProxy.CaculateSkillByStar());
            skills.Add(deckProxy.CaculateSkillByLevel());
            skills.Add(deckProxy.CaculateSkillByATK());
            skills.Add(deckProxy.CaculateSkillByHp());
            skills.Add(deckProxy.CaculateSkillByTeamFull());
            skills.Add(deckProxy.CaculateSkillByEvolveLevel());
            for (int i = 0, j = skills.Count; i < j; i++)
            {
                ComboItemVO comboVO = new ComboItemVO();
                // A null skill is replaced by a placeholder whose id is 100 plus its position. For
                // example, if the level skill at position 1 is null, its id and image are both
                // 101.
                if (skills[i] == null)
                {
                    skills[i] = new SkillVO();
                    skills[i].skillId = 100 + i;
                    skills[i].skillImg = skills[i].skillId;
                    skills[i].skillType = "Teambuff";
                }
                comboVO.skill = skills[i].skillId;
                teamBonuses.Add(comboVO);
            }
        }
    }
}
