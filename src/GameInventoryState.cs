/*
 * Runs the inventory screen as a game state, showing either owned items or received gift cards in
 * one scroll grid and a details panel beside it. OnEnter asks the server for the private
 * inventory, builds the screen and links the grid to the "inventory_items" store; the reply
 * reaches ApplyData, which splits counts into stacks sized from mItemStackDic and writes the
 * rebuilt list back into that store. The tab buttons relink the same grid to either that store or
 * the "giftbox" store and swap the side menu. Selecting a cell goes through OnItemClick to
 * SetLeftBarContent, which fills the panel and sets the use button. mCurrentTab and
 * mCurrentSelectIndex decide which store every lookup, request and countdown uses.
 */
using FC;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

using System;

using Debug = FC.Debug;
using Time = FC.Time;

public class GameInventoryState : GameState
{
    /// <summary>
    /// Chooses the data source for the shared grid: the built item list or the gift box cards.
    /// </summary>
    private enum CurrentTab
    {
        CT_ITEM,
        CT_CARD
    }

    /// <summary>
    /// Per-item rules read from the "item" store: the most units one grid cell holds, and whether
    /// the item may be used from this screen.
    /// </summary>
    public struct ItemInfo
    {
        public int stack;
        public bool canUse;
    }

    public const string StateName = "inventory";

    private const string DataStore_Inventory = "inventory";
    private const string DataStore_Inventory_Items = "inventory_items";

    /// <summary>
    /// Card countdowns start from this many seconds after a card's timestamp.
    /// </summary>
    public const int Time_Delete = 604800; //7天

    private string mFromWhat;

    private InventoryDataListLink mItemList;
    private InventoryInfoDataLink mPlayerInfo;

    private UINode mDragPanel;

    /// <summary>
    /// Keyed by itemId; ApplyData reads stack sizes from it and CanItemUse/OnlyCanUse read canUse.
    /// ApplyItemStack empties and refills it in OnEnter.
    /// </summary>
    private Dictionary<int, ItemInfo> mItemStackDic = new Dictionary<int, ItemInfo>();

    private UINode mSelectItem;
    private UIScrollGrid mItemRoot;
    private UIButtonSliced mButtonUse;
    private UILabel mUseText;
    private UIButtonSliced mItemButton;
    private UIButtonSliced mCardButton;

    /// <summary>
    /// Number of grid cells holding real items after stack splitting, not the number of server
    /// entries.
    /// </summary>
    private int mCurrentItemNumber;
    /// <summary>
    /// Slot count from the server's first slotDetail entry; it also sets how many cells ApplyData
    /// fills.
    /// </summary>
    private int mCurrentMaxItemNumber;

    private int LastMaxItemNumber;

    private int mUnLockType;
    private int mUnLockMoney;
    private bool mCanUnLock = true;

    private UILabel mItemName;
    private UILabel mItemDesc;
    private int mCurrentItemID;
    private int mCurrentGiftGid;
    private int mCurrentSelectIndex;
    /// <summary>
    /// Starts at -1; this field is not read or written anywhere else in this class.
    /// </summary>
    private int mCurrentSelectItemId = -1;

    private int mCurrentCardNumber;
    private int mMaxCardNumber;

    private UILabel hourLabel;
    private UILabel minuteLabel;
    private UILabel secondLabel;

    private UINode mCardTimeNode;

    /// <summary>
    /// Seconds left on the selected card; OnUpdate counts it down only while it is above zero.
    /// </summary>
    private int mCardLeftTime;

    /// <summary>
    /// Real time of the last countdown redraw, used by OnUpdate to redraw at most about once a
    /// second.
    /// </summary>
    private float mLastUpdateTime;

    /// <summary>
    /// Count text for the bag label, current over maximum for the active tab, e.g. 3 items in 20
    /// slots gives "3/20".
    /// </summary>
    public string inverntoryInfo
    {
        get
        {
            if (mCurrentTab == CurrentTab.CT_CARD)
            {
                return mCurrentCardNumber.ToString() + "/" + mMaxCardNumber.ToString();
            }
            else
            {
                return mCurrentItemNumber.ToString() + "/" + mCurrentMaxItemNumber.ToString();
            }
        }
    }

    public int currentSelect { get { return mCurrentSelectIndex; } }

    private CurrentTab mCurrentTab = CurrentTab.CT_ITEM;

    /// <summary>
    /// Reset to null on enter and on tab switches; OnItemClick only plays the select sound when
    /// this is set and differs from the clicked node.
    /// </summary>
    InventoryItemDataLink mLastClickNode = null;
    #region override 覆盖重写

    /// <summary>
    /// 状态Id
    /// </summary>
    override public string id
    {
        get
        {
            return StateName;
        }
    }

    /// <summary>
    /// 状态开始回调 show界面, 添加监听
    /// </summary>
    /// <param name="data"></param>
    override protected void OnEnter(System.Object data)
    {
        // The request is async; its reply comes back through OnNetEvent and ApplyData, which fill
        // the store that the grid linked below displays.
        SendRequestMsg();

        // The screen always opens on the items tab, matching the checked item button set further
        // down.
        mCurrentTab = CurrentTab.CT_ITEM;

        UIScreen pScreen = CreateScreen(id);
        UINode node = pScreen.GetUINode("iv_home");
        UIEventListener.Get(node.gameObject).onClick = OnClickHome;

        node = pScreen.GetUINode("iv_use_button");
        UIEventListener.Get(node.gameObject).onClick = OnUseClick;
        mButtonUse = node as UIButtonSliced;
        mButtonUse.lockDisable = true;
        mUseText = pScreen.GetUINode("iv_use_text") as UILabel;
        mUseText.text = StringUtil.GetString("sidebar.inventory.use", string.Empty);

        node = pScreen.GetUINode("iv_info_gold");
        UIGeneralNodeLink.Link(node, "playerinfo", "gold");


        node = pScreen.GetUINode("iv_info");
        mPlayerInfo = InventoryInfoDataLink.Link(node, "playerinfo", string.Empty);
        mPlayerInfo.parent = this;

        node = pScreen.GetUINode("iv_item_root");
        // The grid reads the "items" array of the built store; parent lets the list call back into
        // OnItemClick and OnItemDrag.
        mItemList = InventoryDataListLink.Link(node, DataStore_Inventory_Items, "items");
        mItemRoot = node as UIScrollGrid; 
        mItemList.parent = this;
        mItemDesc = pScreen.GetUINode("iv_select_intro") as UILabel;
        mItemName = pScreen.GetUINode("iv_select_name") as UILabel;

        hourLabel = pScreen.GetUINode("HourValue") as UILabel;
        minuteLabel = pScreen.GetUINode("MinuteValue") as UILabel;
        secondLabel = pScreen.GetUINode("SecondValue") as UILabel;

        mCardTimeNode = pScreen.GetUINode("iv_select_cardtime");

        UIScrollBar scrollBar = (pScreen.GetUINode("iv_scroll_bar") as UIScrollBar);
        scrollBar.SetDocumentTarget(node);
        // Drag events from cells are forwarded to this parent node by OnItemDrag so the list can
        // scroll.
        mDragPanel = node.parent;

        mItemButton = pScreen.GetUINode("item_tab_btn") as UIButtonSliced;
        UIEventListener.Get(mItemButton.gameObject).onClick = OnItemButtonClick;
        mItemButton.SetChecked(true);

        mCardButton = pScreen.GetUINode("card_tab_btn") as UIButtonSliced;
        UIEventListener.Get(mCardButton.gameObject).onClick = OnCardButtonClick;
        
        mSelectItem = pScreen.GetUINode("iv_select_item");
        mSelectItem.gameObject.SetActive(false);

        // Select the first cell by default; SetLeftBarContent at the end of OnEnter fills the
        // panel for it.
        mCurrentSelectIndex = 0; 
        mLastClickNode = null; 

        // The caller passes a string telling OnReturnClick where to go back to; any other type
        // leaves it null.
        mFromWhat = data as string;
        OnMenuChange();

        // ApplyItemStack and SetLeftBarContent run after the screen is pushed, and
        // SetLeftBarContent needs the nodes fetched above.
        PushScreen(pScreen); 

        ApplyItemStack();
        SetLeftBarContent(mCurrentSelectIndex);
    }

    /// <summary>
    /// 状态退出回调 hide界面 移除监听
    /// </summary>
    override protected void OnLeave()
    {
        PopScreen();
    }

    /// <summary>
    /// gameState暂停
    /// 状态机Dispatch方法 不再进行回调
    /// </summary>
    override protected void OnPaused()
    {

    }

    /// <summary>
    /// gameState继续 从Sleep转到Active
    /// 状态机Dispatch方法 不再进行回调
    /// </summary>
    /// <param name="prevID">从哪个状态返回该状态</param>
    override protected void OnContinued(string prevID)
    {
        // Back from another state, the menu, selection, bag text and grid are rebuilt, since the
        // data may have changed meanwhile.
        OnMenuChange();

        // With no items there is nothing to select, so the panel is cleared and the use button
        // locked.
        if(mCurrentItemNumber == 0)
        {
            OnItemClick(-1, null);
        }

        SetLeftBarContent(mCurrentSelectIndex);

        if (mPlayerInfo!=null)
        {
            mPlayerInfo.SetBagInfo(inverntoryInfo);
        }

        mItemList.Sync();
    }

    /// <summary>
    /// 初始化回调 初始化数据
    /// </summary>
    override public void Initialize()
    {
        // The items store must exist before ApplyData writes to it and before OnEnter links the
        // grid to it.
        CreateDataStoreJson(DataStore_Inventory_Items);
    }

    /// <summary>
    /// Returns true for the three events this state handles so they are marked handled; any other
    /// id returns false.
    /// </summary>
    override public bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getPrivateInventory":
                {
                    ApplyData(data);
                }
                return true;
            case "unLockInventorySlots":
                {
                    
                }
                return true;
            // A gift box change is only applied while the screen is shown; see OnGiftBoxChange.
            case "giftUpdate":
                OnGiftBoxChange();
                return true;
        }

        return false;
    }

    /// <summary>
    /// 发送菜单消息
    /// </summary>
    void SetMenu()
    {
        // The menu state is disabled and reactivated with new data so its buttons are replaced
        // rather than added to.
        DisableState("menu");

        GameStateMenu.MenuData data = new GameStateMenu.MenuData();
        data.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick);
        data.bShowBuyGems = true;
        ActiveState("menu", data, true);

        ActiveState("Background", "Art/Common/background/common_bg");
    }

    /// <summary>
    /// The card tab's menu: like SetMenu, plus a collect-all button wired to OnCollectAll.
    /// </summary>
    void SetMenu2()
    {
        DisableState("menu");

        GameStateMenu.MenuData data = new GameStateMenu.MenuData();
        data.AddMenuItem("recent", "sidebar.giftBox.collect", null, OnCollectAll);
        data.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick);
        data.bShowBuyGems = true;
        ActiveState("menu", data, true);

        ActiveState("Background", "Art/Common/background/common_bg");
    }

    #endregion
    #region 菜单处理

    /// <summary>
    /// Ignored when the tab is already active, so a repeat click does not reset the selection.
    /// </summary>
    void OnItemButtonClick(GameObject go)
    {
        if (mCurrentTab == CurrentTab.CT_ITEM)
        {
            return ;
        }

        mItemButton.SetChecked(true);
        mCardButton.SetChecked(false);

        mCurrentTab = CurrentTab.CT_ITEM;
        OnMenuChange();
        OnTabItem();
    }

    void OnCardButtonClick(GameObject go)
    {
        if (mCurrentTab == CurrentTab.CT_CARD )
        {
            return ;
        }

        mItemButton.SetChecked(false);
        mCardButton.SetChecked(true);

        mCurrentTab = CurrentTab.CT_CARD;
        OnMenuChange();
        OnTabCard();
    }

    /// <summary>
    /// Clears the selection, points the grid back at the built item store and restores the "use"
    /// label.
    /// </summary>
    void OnTabItem()
    {
        OnItemClick(-1, null);
        mLastClickNode = null; 
        mItemList.SetDataCount(-1,false);
        
        mCurrentSelectIndex = 0;
        SetLeftBarContent(mCurrentSelectIndex);

        // The item tab counts rows from the store, while the card tab sets its own count from
        // maxGift.
        mItemList.useDataStoreCount = true;
        mItemRoot.focus = 0;
        InventoryDataListLink.Link(mItemRoot, DataStore_Inventory_Items, "items");
        mUseText.text =  StringUtil.GetString("sidebar.inventory.use", string.Empty);
        if (mPlayerInfo != null)
        {
            mPlayerInfo.Sync();
        }

    }

    /// <summary>
    /// Points the grid at the "giftbox" store, shows maxGift cells and counts the real cards from
    /// the gifts array.
    /// </summary>
    void OnTabCard()
    {
        OnItemClick(-1, null);
        mLastClickNode = null; 
        mCurrentSelectIndex = 0;
        SetLeftBarContent(mCurrentSelectIndex);

        mItemList.useDataStoreCount = false;

        mItemRoot.focus = 0;        
        // The count is cleared first so stale item cells are not shown before maxGift is read; if
        // the store holds no token it stays at zero.
        mItemList.SetDataCount(0,false);
        InventoryDataListLink.Link(mItemRoot, "giftbox", "gifts");
        mUseText.text =  StringUtil.GetString("sidebar.inventory.collect", string.Empty);
        mButtonUse.lockDisable = false;
        DataStore ds = GetDataStore("giftbox");
        // mCurrentCardNumber is only updated when a gifts array exists, otherwise it keeps its
        // last value.
        JToken jToken = ds.GetValue(string.Empty) as JToken;
        if (jToken != null)
        {
            mMaxCardNumber = jToken.Value<int>("maxGift");
            mItemList.SetDataCount(mMaxCardNumber,true);
            JArray gifts = jToken.SelectToken("gifts") as JArray;
            if (gifts != null )
            {
                mCurrentCardNumber = gifts.Count;
            }
            if (mPlayerInfo != null)
            {
                mPlayerInfo.Sync();
            }
            // With no cards the panel is cleared and the collect button locked, undoing the unlock
            // done above.
            if (mCurrentCardNumber <= 0)
            {
                OnItemClick(-1, null);
                mButtonUse.lockDisable = true;
            }
        }

    }

    /// <summary>
    /// Does nothing unless this state is on top of the stack, so a back press meant for a dialog
    /// above it is ignored.
    /// </summary>
    void OnReturnClick(GameStateMenu.MenuDataItem obj)
    {
        if (!isMyInTop())
        {
            return;
        }
        // Only "fromShop" returns to the shop module; empty or any other source goes to the chrome
        // state.
        if (string.IsNullOrEmpty(mFromWhat))
        {
            GameState.GotoState("chrome", null,false);
        }
        else if(mFromWhat == "fromShop")
        {
            Module.Goto("shop", null);
        }
        else
        {
            GameState.GotoState("chrome", null, false);
        }
    }

    void OnRecentClick(GameStateMenu.MenuDataItem obj)
    {
    }

    /// <summary>
    /// A full party shows a dialog and sends nothing; otherwise one request collects every gift,
    /// and only when at least one card is counted.
    /// </summary>
    void OnCollectAll(GameStateMenu.MenuDataItem obj)
    {

        if (PartyUtil.CardsPositionFull())
        {
            string contexto = StringUtil.GetString("inventory.hero.full");
            ConfirmDialogeData confimData = new ConfirmDialogeData(contexto, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
            Facade.Instance.stateManager.PushState("confirmDialoge", confimData);
            return;
        }
        
        if (mCurrentCardNumber>0)
        {
            FC.Net.Request request = GetRequest("receiveAllGifts");
            if (request != null)
            {
                SendRequest(request);
            }
        }
        else
        {
            Debug.LogError("no card collect!!");
        }
        
    }

    #endregion

    #region 处理Item
    /// <summary>
    /// Scans the built items store, split stacks and placeholder cells included, for an entry whose
    /// subType equals itemId.
    /// </summary>
    bool HasItem(int itemId)
    {
        DataStore dataStore = GetDataStore(DataStore_Inventory_Items);
        JToken jToken = dataStore.GetValue(string.Empty) as JToken;
        JArray itemArray = jToken.SelectToken("items") as JArray;
        if (itemArray != null)
        {
            for (int i = 0; i < itemArray.Count; i++)
            {
                int id = itemArray[i].Value<int>("subType");

                if (itemId == id)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Items tab: sends "inventoryUse" for the selected item id. Cards tab: sends "receiveGift" for
    /// the selected gift gid. A locked button does nothing.
    /// </summary>
    void OnUseClick(GameObject go)
    {
        if (mButtonUse == null)
            return;
        if (mButtonUse.lockDisable)
        {
            return;
        }

        if (mCurrentTab == CurrentTab.CT_ITEM)
        {
            // The selected item may be gone after a refresh, in which case the selection is
            // cleared instead of sending.
            if (!HasItem(mCurrentItemID))
            {
                OnItemClick(-1, null);
                return;
            }

            // The use sound plays before CanItemUse, so it plays even when that check refuses and
            // shows a dialog.
            PlayInventorySFX(0, mCurrentItemID);

            if (CanItemUse(mCurrentItemID))
            {
                FC.Net.Request request = GetRequest("inventoryUse");
                if (request != null)
                {
                    request.AddData("itemId", mCurrentItemID.ToString());
                    SendRequest(request);
                }
            }
        }
        else
        {
            // Receiving a card is refused with a dialog when the party has no free card position.
            if (PartyUtil.CardsPositionFull())
            {
                string contexto = StringUtil.GetString("inventory.hero.full");
                ConfirmDialogeData confimData = new ConfirmDialogeData(contexto, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
                Facade.Instance.stateManager.PushState("confirmDialoge", confimData);
                return;
            }
            FC.Net.Request request = GetRequest("receiveGift");
            if (request != null)
            {
                request.AddData("giftGid", mCurrentGiftGid.ToString());
                SendRequest(request);
            }
            // If the received card was the last one, the selection steps back; e.g. 3 cards with
            // index 2 gives 2 >= 2, so the index becomes 1.
            if (mCurrentSelectIndex >= (mCurrentCardNumber - 1))
            {
                mCurrentSelectIndex = mCurrentSelectIndex - 1;

                SetLeftBarContent(mCurrentSelectIndex);
            }
        }
        
    }

    /// <summary>
    /// Confirmation callback: sends the unlock request only when the player agreed.
    /// </summary>
    void OnConfimUnLockClick(bool ok)
    {
        if(ok)
        {
            FC.Net.Request request = GetRequest("unLockInventorySlots");
            SendRequest(request);
        }
    }

    /// <summary>
    /// Id 2 is allowed only while curAP is below maxAP and id 1 only while curBP is below maxBP; at
    /// the cap a dialog is shown and false returned. Other ids, or a missing playerinfo store, fall
    /// back to the canUse flag from mItemStackDic; unknown ids give false.
    /// </summary>
    bool CanItemUse(int id)
    {
        if( id == 2)
        {
            DataStoreJson dataStoreJson = Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
            if(dataStoreJson != null)
            {
                int curAp=dataStoreJson.GetValue<int>("curAP");
                int maxAp=dataStoreJson.GetValue<int>("maxAP");
                if(curAp<maxAp)
                {
                    return true;
                }
                else
                {
                    string contexto=StringUtil.GetString("inventory.stamina.full");
                    ConfirmDialogeData confimData=new ConfirmDialogeData(contexto,string.Empty,ConfirmDialogeData.ButtonFlag.OK,null);
                    Facade.Instance.stateManager.PushState("confirmDialoge",confimData);
                    return false;
                }
            }
        }
        if(id == 1)
        {
            DataStoreJson dataStoreJson = Facade.Instance.dataStoreManager.GetDataStore("playerinfo")as DataStoreJson;
            if(dataStoreJson != null)
            {
                int curBp=dataStoreJson.GetValue<int>("curBP");
                int maxBp=dataStoreJson.GetValue<int>("maxBP");
                if(curBp<maxBp)
                {
                    return true;
                }
                else
                {
                    string contexto=StringUtil.GetString("inventory.energy.full");
                    ConfirmDialogeData confimData=new ConfirmDialogeData(contexto,string.Empty,ConfirmDialogeData.ButtonFlag.OK,null);
                    Facade.Instance.stateManager.PushState("confirmDialoge",confimData);
                    return false;
                }
            }
        }

        if (mItemStackDic.ContainsKey(id))
        {
            return mItemStackDic[id].canUse;
        }

        return false;
    }

    /// <summary>
    /// Same canUse lookup as CanItemUse without the stat checks or dialogs, so it can set the
    /// button state quietly on selection.
    /// </summary>
    bool OnlyCanUse(int id)
    {
        if (mItemStackDic.ContainsKey(id))
        {
            return mItemStackDic[id].canUse;
        }

        return false;
    }
    #endregion
    void OnClickHome(GameObject go)
    {
        FC.State.GameState.GotoState("chrome", null, false);
    }

    #region 王国项目相关

    /// <summary>
    /// Static so the request can be sent without an instance; the reply is handled by OnNetEvent.
    /// </summary>
    public static void SendRequestMsg()
    {
        Request msg = GetRequest("getPrivateInventory");
        if (msg != null)
        {
            SendRequest(msg);
        }
    }

    /// <summary>
    /// Recounts cards from the giftbox store and, on the card tab, refreshes the lock state, bag
    /// text, cell count, panel and auto-selection.
    /// </summary>
    void OnGiftBoxChange()
    {
        // When hidden nothing is updated, not even mCurrentCardNumber; OnTabCard recounts when the
        // tab is opened.
        if(isShow)
        {
            DataStore ds = GetDataStore("giftbox");
            JToken jToken = ds.GetValue(string.Empty) as JToken;
            if (jToken != null)
            {
                JArray gifts = jToken.SelectToken("gifts") as JArray;
                if (gifts != null)
                {
                    mCurrentCardNumber = gifts.Count;
                }
                if (mCurrentTab ==CurrentTab.CT_CARD)
                {
                    if (mCurrentCardNumber <= 0 && mButtonUse != null)
                    {
                        OnItemClick(-1, null);
                        mButtonUse.lockDisable = true;
                    }

                    if (mPlayerInfo != null)
                    {
                        mPlayerInfo.SetBagInfo(inverntoryInfo);
                    }

                    // maxGift is only known after OnTabCard has read it; before that the cell
                    // count is left alone.
                    if (mMaxCardNumber > 0)
                    {
                        mItemList.SetDataCount(mMaxCardNumber, false);
                    }

                    if (mCurrentCardNumber == 0)
                    {
                        mItemList.HideLastHighLight();
                    }

                    SetLeftBarContent(mCurrentSelectIndex); 
                    mItemList.AutoSelect();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds mItemStackDic from the "items" array of the "item" store; a missing store is logged
    /// and leaves the dictionary empty.
    /// </summary>
    private void ApplyItemStack()
    {
        mItemStackDic.Clear();
        DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("item");
        if (ds == null)
        {
            Debug.LogError("Can not find DataStore(item)");
            return;
        }

        JArray itemsJSON = ds.GetValue("items") as JArray;
        if (itemsJSON != null)
        {
            for (int i = 0; i < itemsJSON.Count; i++)
            {
                ItemInfo itemInfo;
                int itemId = itemsJSON[i].Value<int>("itemId");
                itemInfo.stack = itemsJSON[i].Value<int>("stack");
                itemInfo.canUse = itemsJSON[i].Value<bool>("inventoryUse");

                // A repeated itemId overwrites the earlier entry, so the last one in the array
                // wins.
                if (mItemStackDic.ContainsKey(itemId))
                {
                    mItemStackDic[itemId] = itemInfo;
                }
                else
                {
                    mItemStackDic.Add(itemId, itemInfo);
                }
            }
        }
    }

    /// <summary>
    /// Turns the server reply into the "items" array of the built store: entries are copied or
    /// split into stacks, then placeholder cells are added up to the slot count. Any exception is
    /// caught and logged with its stack.
    /// </summary>
    private void ApplyData(JToken data)
    {

        try
        {
            if (data == null)
            {
                return;
            }

            // A missing slotDetail is logged and mCurrentMaxItemNumber keeps its previous value.
            JArray inventory = data.SelectToken("assets") as JArray;
            JArray slotDetails = data.SelectToken("slotDetail") as JArray;
            
            if(slotDetails != null && slotDetails.Count>0)
            {
                mCurrentMaxItemNumber = slotDetails[0].Value<int>("slotNum");               
            }
            else
            {
                Debug.LogError("Inventory not valid server data!!");
            }
            

            LastMaxItemNumber = mCurrentMaxItemNumber;

            // The list is built as text with single quotes and parsed once at the end; each entry
            // adds its own trailing comma.
            string jsonStr = "{'items':[";
            int iLen = inventory.Count;
            mCurrentItemNumber = 0;
            for (int i = 0; i < iLen; i++)
            {
                int assetType = inventory[i].Value<int>("type");
                int assetId = inventory[i].Value<int>("subType");
                // This type and subType pair is skipped and counts toward no cell.
                if (assetType == 1 && assetId == 12)  //wei gem
                {
                    continue;
                }
                    
                int numType = inventory[i].Value<int>("count");
                // Zero when the item is not in mItemStackDic. Example split: count 25 with stack
                // 10 gives 25 / 10 = 2 full cells and 25 % 10 = 5 left, so three cells and
                // mCurrentItemNumber rises by 3.
                int itemPerStack = 0;
                if (mItemStackDic.ContainsKey(assetId))
                {
                    itemPerStack = mItemStackDic[assetId].stack;
                }
                string str = inventory[i].ToString() + ",";
                // Only a count above one stack's size is split; a zero stack size (unknown item)
                // keeps the server entry as is. When split, str is rebuilt from all the built
                // entries, and every one of them is appended.
                if (numType > itemPerStack && itemPerStack != 0)
                {
                    int remainder = numType % itemPerStack;
                    int divideNum = numType / itemPerStack;
                    str = string.Empty;
                    for (int j = 0; j < divideNum; j++)
                    {
                        str += buildItem(assetType, assetId, itemPerStack);
                        mCurrentItemNumber++;
                    }

                    if (remainder > 0)
                    {
                        str += buildItem(assetType, assetId, remainder);
                        mCurrentItemNumber++;
                    }

                }
                else
                {
                    mCurrentItemNumber++;
                }

                jsonStr = jsonStr + str;                

            }

            // If the old selection now points past the last cell it steps back one and is clamped
            // at 0; e.g. 5 cells left with index 5 becomes 4.
            if (mCurrentSelectIndex >= mCurrentItemNumber)
            {
                mCurrentSelectIndex = mCurrentSelectIndex - 1;
                if (mCurrentSelectIndex < 0)
                {
                    mCurrentSelectIndex = 0;
                }
            }

            // Placeholder cell with type, subType and count of -1. The loop runs from the number
            // of server entries up to the slot count, e.g. 3 entries and 20 slots add 17
            // placeholders.
            string strTemp = buildItem(-1, -1, -1);
            for (int i = iLen; i < mCurrentMaxItemNumber; i++)
            {
                jsonStr = jsonStr + strTemp;
            }

            jsonStr = jsonStr + "]}";
            // Writing the whole token at the empty path replaces the store's previous content.
            JToken token = JSON.ParseObject(jsonStr) as JToken;
            GetDataStore(DataStore_Inventory_Items).SetValue(string.Empty, token);

            // UI refresh runs only while the screen is shown; OnContinued does the same work when
            // the state comes back.
            if(this.isShow)
            {
                if (mPlayerInfo != null)
                {
                    mPlayerInfo.SetBagInfo(inverntoryInfo);
                }
                if (mCurrentItemNumber == 0)
                {
                    OnItemClick(-1, null);
                }

                SetLeftBarContent(mCurrentSelectIndex);
                mItemList.AutoSelect();
           }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("GameInventoryState errormsg is " + ex.Message + " stack is " + ex.StackTrace);
        }
    }

    #endregion


    #region Methods
    /// <summary>
    /// A negative index clears the panel and locks the button. Otherwise the panel is linked to
    /// entry index of the active tab's array, and the button, name, description and card countdown
    /// are set from it.
    /// </summary>
    void SetLeftBarContent(int index)
    {
        if (index < 0)
        {
            mItemDesc.text = string.Empty;
            mItemName.text = string.Empty;

            mSelectItem.gameObject.SetActive(false);
            mButtonUse.lockDisable = true;
            mCardTimeNode.gameObject.SetActive(false);
            return;
        }
        mSelectItem.gameObject.SetActive(true);
        InventoryItemDataLink inventoryItemDataLink;
        
        if (mCurrentTab == CurrentTab.CT_ITEM)
        {
            // The item id is read from mCurrentSelectIndex, and the button is unlocked only when
            // that id's canUse flag is set.
            inventoryItemDataLink = InventoryItemDataLink.LinkMe(mSelectItem, DataStore_Inventory_Items, "items" + "[" + index.ToString() + "]", index);
            mCurrentItemID = GetItemIDByIndex(mCurrentSelectIndex);
            if (OnlyCanUse(mCurrentItemID))
            {
                mButtonUse.lockDisable = false;
            }
            else
            {
                mButtonUse.lockDisable = true;
            }

            mCardTimeNode.gameObject.SetActive(false);
        }
        else if(mCurrentTab == CurrentTab.CT_CARD)
        {
            inventoryItemDataLink = InventoryItemDataLink.LinkMe(mSelectItem, "giftbox", "gifts" + "[" + index.ToString() + "]", index);
            mCardTimeNode.gameObject.SetActive(true);
            // Remaining seconds are the delete window minus the card's age; e.g. a card 100
            // seconds old gives 604800 - 100 = 604700. Past the window the display is set to zero
            // and the countdown stops.
            mCardLeftTime = Time_Delete - (Time.Now - inventoryItemDataLink.getTime);
            if(mCardLeftTime < 0)
            {
                SetDownCounting(0);
                mCardLeftTime = 0;    
            }
            // Zeroing the throttle lets OnUpdate draw the new card's countdown on its next pass
            // without waiting out the previous second.
            mLastUpdateTime = 0.0f;
            mCurrentGiftGid = inventoryItemDataLink.giftGid;
        }
        else
        {
            return;
        }
        mItemDesc.text = inventoryItemDataLink.itemDes;
        mItemName.text = inventoryItemDataLink.itemName;

    }

    /// <summary>
    /// Returns -1 when no entry exists at index. The counts in the built list are quoted strings,
    /// and Value&lt;int&gt; converts them to numbers.
    /// </summary>
    int GetItemIDByIndex(int index)
    {
        DataStore ds = GetDataStore(DataStore_Inventory_Items) as DataStore;
        JToken jToken = ds.GetValue("items" + "[" + index.ToString() + "]") as JToken;
        if (jToken != null)
        {
            return jToken.Value<int>("subType");
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Emits one entry in the same shape ApplyData builds: type, subType and count, all as quoted
    /// strings, followed by a comma.
    /// </summary>
    string buildItem(int p1, int p2, int p3)
    {
        string str = string.Empty;
        str += "{'type':'";
        str += p1.ToString();
        str += "','subType':'";
        str += p2.ToString();
        str += "','count':'";
        str += p3.ToString();
        str += "'},";
        return str;
    }

    /// <summary>
    /// Picks the menu for the active tab; while the screen is not shown the menu is left unchanged.
    /// </summary>
    void OnMenuChange()
    {
        if (isShow)
        {
            if (mCurrentTab == CurrentTab.CT_CARD)
            {
                SetMenu2();
            }
            else
            {
                SetMenu();
            }
        }

    }

    /// <summary>
    /// Forwards a cell's drag to the grid's parent panel so dragging on an item still scrolls the
    /// list.
    /// </summary>
    public void OnItemDrag(Vector2 delta)
    {
        if (mDragPanel != null)
        {
            mDragPanel.SendMessage("OnDrag", delta);
        }
    }

    /// <summary>
    /// A null node or negative index clears the selection: ids and index become -1, the panel is
    /// hidden and the button locked. Otherwise the node's own index is selected and shown.
    /// </summary>
    public void OnItemClick(int index, InventoryItemDataLink node)
    {
        if (node == null || index < 0)
        {
            mItemDesc.text = string.Empty;
            mItemName.text = string.Empty;

            mCurrentItemID = -1;
            mCurrentGiftGid = -1;
            mCurrentSelectIndex = -1;
            mSelectItem.gameObject.SetActive(false);
            mButtonUse.lockDisable = true;
            mCardTimeNode.gameObject.SetActive(false);
            return;
        }
        // The select sound plays only when moving from one clicked node to another, not on the
        // first click after a reset or on repeat clicks of the same node.
        if (mLastClickNode != null && mLastClickNode != node)
            PlayInventorySFX(1, node.itemId);
        mCurrentSelectIndex = node.index;
        SetLeftBarContent(mCurrentSelectIndex);

    }

    /// <summary>
    /// Formats the seconds as hours, minutes and seconds separated by commas and puts each part in
    /// its label; fewer than three parts leaves the labels unchanged.
    /// </summary>
    void SetDownCounting(int timeLeft)
    {
        string strDownCount = GlobalInfoUtil.ts2HSMWithUnit(timeLeft, ",", false);
        string[] timeSplit = strDownCount.Split(","[0]);
        if (timeSplit.Length >= 3)
        {
            hourLabel.SetData(timeSplit[0]);
            minuteLabel.SetData(timeSplit[1]);
            secondLabel.SetData(timeSplit[2]);
        }

    }

    /// <summary>
    /// Redraws the card countdown at most once per second of real time, and only while it is above
    /// zero and the screen is shown.
    /// </summary>
    public override void OnUpdate()
    {
        if (mCardLeftTime > 0 && isShow && Time.realtimeSinceStartup - mLastUpdateTime > 1.0f)
        {
            mLastUpdateTime = Time.realtimeSinceStartup;
            // The post-decrement shows the current value and then lowers it, so zero is never
            // drawn here; the count stops once it reaches zero.
            SetDownCounting(mCardLeftTime--);            
        }
    }

    #endregion

    /// <summary>
    /// Operation 0 picks a use sound and 1 a select sound; item ids above 1000 share the chest
    /// sound, and ids 3, 5 and any unlisted id share the generic one. Any other operation leaves
    /// the path empty.
    /// </summary>
    public static void PlayInventorySFX(int operation,int item)
    {
        string soundUrl = string.Empty;
        if(operation == 0)
        {//使用
            if(item > 1000)
            {
                soundUrl = "UI/Inventory/Chest/Use";
            }
            else
            {
                switch(item)
                {
                    case 8:
                        soundUrl = "UI/Inventory/GoldPack/Use";
                        break;
                    case 1:
                        soundUrl = "UI/Inventory/Mana/Use";
                        break;
                    case 2:
                        soundUrl = "UI/Inventory/Potion/Use";
                        break;
                    case 3:
                        soundUrl = "UI/Inventory/Other/Use";
                        break;
                    case 4:
                        soundUrl = "UI/Inventory/SummonStone/Use";
                        break;
                    case 5:
                        soundUrl = "UI/Inventory/Other/Use";
                        break;
                    default:
                        soundUrl = "UI/Inventory/Other/Use";
                        break;

                }
            }
        }
        else if(operation == 1)
        {//选中
            if(item > 1000)
            {
                soundUrl = "UI/Inventory/Chest/Select";
            }
            else
            {
                switch(item)
                {
                    case 8:
                        soundUrl = "UI/Inventory/GoldPack/Select";
                        break;
                    case 1:
                        soundUrl = "UI/Inventory/Mana/Select";
                        break;
                    case 2:
                        soundUrl = "UI/Inventory/Potion/Select";
                        break;
                    case 3:
                        soundUrl = "UI/Inventory/Other/Select";
                        break;
                    case 4:
                        soundUrl = "UI/Inventory/SummonStone/Select";
                        break;
                    case 5:
                        soundUrl = "UI/Inventory/Other/Select";
                        break;
                    default:
                        soundUrl = "UI/Inventory/Other/Select";
                        break;
                }
            }
        }
        SoundHelper.PlaySFX(soundUrl, 1);
    }
}
