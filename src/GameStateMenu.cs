/*
 * Runs the side menu, a static state whose screen is built once and reused. The caller passes a
 * MenuData; its option list goes to the "MenuList" data store, where a custom list link renders
 * it. Clicks go to OnClickMenu, which runs an item callback or maps a commonAction string to a
 * module or state change. The state also binds the gem counter and buy-gems button, sizes the grid
 * spacing from screen height, and shows a "Soda" node only while the "chrome" state is on top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FC.Net;
using FC.State;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using FC;

public class GameStateMenu : GameState
{
    private const float ItemHeightPercent = 0.2f;   // 菜单显示区高度占屏幕总高度的比例
    private const float FixHeight = 120f;         // 屏幕分辨率在800x480时的菜单栏高度
    /// <summary>
    /// Item height of 80 plus 15 spacing.
    /// </summary>
    private const float MenuItemHeight = 80f + 15f;  // 带间距
    private const float ScaleFactor = 1.1f;         // 菜单最高和最低之间的缩放比例

    public const string StateName = "menu";
    public const string DataStore_Menulist = "MenuList";    

    /// <summary>
    /// Set once so later entries reuse the same "menu" screen and don't create it again.
    /// </summary>
    private bool isScreenCreated = false;
    private UIScreen menu;
    UINode sodaNode;

    //额外菜单
    public class MenuDataItem
    {
        /// <summary>
        /// Each item carries an optional callback and a commonAction string; OnClickMenu prefers
        /// the callback whenever it is set.
        /// </summary>
        public string spriteName;        
        public string text;
        public bool disable;
        public bool effect;
        public bool nofityRing;
        public string commonAction = null;
        public FC.Action<MenuDataItem> cb = null;
    }
    public class MenuData
    {
        /// <summary>
        /// Read by ProcessBuyGemsBtn. A null MenuData hides the buy gems button there.
        /// </summary>
        public bool bShowBuyGems = false;//保留字段, 为了兼容现有逻辑
        public List<MenuDataItem> options = new List<MenuDataItem>();        
        public void AddMenuItem(string  spriteName, string text, string commonAction = null, FC.Action<MenuDataItem> callBack = null,bool disable = false,bool effect = false,bool notifyRing = false)
        {
            MenuDataItem item = new MenuDataItem();
            item.spriteName = spriteName;
            // The text argument is a string key; it is resolved through StringUtil when the item
            // is added, so options keeps display text.
            item.text = StringUtil.GetString(text);
            item.disable = disable;
            item.cb = callBack;
            item.commonAction = commonAction;
            item.effect = effect;
            item.nofityRing = notifyRing;

            options.Add(item);
        }

        public void ClearMenu()
        {
            options.Clear();
        }


    }

    // Properties
    public override string id
    {
        get
        {
            return "menu";
        }
    }

    public override bool IsStatic
    {
        get
        {
            return true;
        }
    }

    // Methods
    public override void Initialize()
    {
        // Initialize registers its emitter handlers once; they stay active while the state is not
        // entered.
        CreateDataStoreClass<MenuData>(DataStore_Menulist);

        //Action on EventStateActive event      
        Facade.Instance.stateManager.emitter.On<string>("EventStateActive", OnStateActive);

        //Action on OnPlaySFX message
        Facade.Instance.emitter.On<string>("PlaySFX", OnPlaySFX);
    }

    public override bool OnNetEvent(string id,JToken data)
    {
        return false;
    }

    protected override void OnEnter(object data)
    {
        if (!isScreenCreated)
        {
            menu = CreateScreen("menu");
            isScreenCreated = true;
        }

        //仅在数据源变化时更新数据
        MenuData lData = data as MenuData;
        // A null or wrong-typed data keeps the stored list and hides the buy gems button in
        // ProcessBuyGemsBtn.
        if (lData != null)
        {
            GetDataStore(DataStore_Menulist).SetValue(string.Empty, data);
        }

        UINode menuList = menu.GetUINode("Menu_List");
        UIPanel dragPanel = menu.GetUINode("ID_DragPanel") as UIPanel;
        UIGrid menuGrid = (menuList as UIGrid);
        var menuData_ = data as MenuData;
        // Layout is only adjusted for a MenuData with options and a grid node; otherwise alignment
        // and drag settings stay as before.
        if ((menuData_ != null) && (null != menuGrid) && (null != menuData_.options))
        {
            var cnt_ = menuData_.options.Count;
            //Info:  S5 的按钮数量固定是5个,不存在大于5个的情况（原设计固定需求）
            if (cnt_ <= 5)
            {
                dragPanel.notDragWhenFit = true;
                menuGrid.alignment = SpriteAlignment.BottomCenter;
            }
            else
            {
                dragPanel.notDragWhenFit = false;
                menuGrid.alignment = SpriteAlignment.TopCenter;
            }
        }

        // Binds to the stored "options" list, so a null data argument redisplays the previous
        // menu.
        UICustomListLink mr = UICustomListLink.Link<DataLinkMenuItem>(menuList, "MenuList", "options");

        mr.actions.On<MenuDataItem>("OnClick", OnClickMenu);


        //topbar对应的显示
        ProcessBuyGemsBtn(menu, data as MenuData);

        PushScreen(menu, 15);

        //根据UIWidged的size计算出间距;
        UIGrid grid = menuList as UIGrid;

        //计算菜单显示区高度
        float screenH = menu.size.y;
        // Spacing is derived from screen height, e.g. a height of 800 gives 0.2 × (800 − 120) −
        // 104.5 = 31.5 as the vertical gap.
        float addH = ItemHeightPercent * (screenH - FixHeight) - 104.5f;

        grid.spacing = new Vector2(grid.spacing.x, addH);

        sodaNode = menu.GetUINode("Soda");
        if (sodaNode != null)
        {
            UIEventListener.Get(sodaNode.gameObject).onClick = OnSodaClick;
        }
        UINode buy_My_gems_icon = menu.GetUINode("ID_Gem_Icon");
        // The gem icon is set to shine on each entry.
        buy_My_gems_icon.effect = UINode.Effect.Shining;
    
    
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Soda visibility is checked every frame as well as on state activation, so it follows the
        // top state without delay.
        UpdateSoda();
    }

    protected override void OnLeave()
    {
        sodaNode = null;
        ClearScreenGroup(15);


        if (menu != null)
        {
            var ui_dragPanel = (menu.GetUINode("ID_DragPanel") as UIPanel);
            // The drag panel is reset so the next entry starts from its initial scroll position.
            ui_dragPanel.Reset();
        }
    }

    public void OnPressedMenu(GameObject obj, bool on)
    {
        GameObject fxObj = Util.GetObject(obj, "Effect");

        if (fxObj != null)
        {
            fxObj.SetActive(on);
        }
    }

    public void OnClickMenu(MenuDataItem item)
    {
        SoundHelper.PlaySFX("UI/Sidebar/Tap");

        // The tap sound plays even for a null item.
        if(null == item)
        {
            return;
        }

        //回调
        if (item.cb != null)
        {
            // A callback takes over the click completely; commonAction is ignored for such items.
            item.cb(item);

           return;
        }

        switch (item.commonAction)
        {
            case "GotoChrome":
                Module.Goto("chrome");
                break;
            case "GotoSummon":
                Module.Goto("summon");
                break;
            case "GotoQuest":
                Module.Goto("questmain");
                break;
            case "GotoUpgrade":
                Module.Goto("upgrade");
                break;
            case "GotoSellCard":
                Module.Goto("sellCard");
                break;
            case "GotoEvolveCard":
                Module.Goto("evolveCard");
                break;
            case "GotoEnhanceCard":
                Module.Goto("enhanceCard");
                break;
            case "GotoLanguage":
                Module.Goto("Language");
                break;
            case "GotoPoints":
                Module.Goto("playeraddpoint");
                break;
            case "GotoParty":
                Module.Goto("MainParty");
                break;
            case "GotoPartyEdit":
                Module.Goto("EditParty");
                break;
            case "GotoPartySave":
                Module.Goto("SaveParty");
                break;
            // "GotoRewards" and unknown actions do nothing.
            case "GotoRewards":
                break;
            case "GotoHelp":
                Module.Goto("help");
                break;
            case "GotoInventory":
                // Inventory is entered directly with "fromShop" as its data instead of through
                // Module.Goto.
                GotoState("inventory", (object)"fromShop", false);
                break;
            case "GotoShop":
                Module.Goto("shop");
                break;
            case "PopState":
                PopState();
                break;
            case "SelfBattle":
                Request request = GetRequest("selfBattle");

                SendRequest(request);
                break;

            default:
                break;
        }
    }

    private void ProcessBuyGemsBtn(UIScreen screen, MenuData data)
    {
        UINode curGems = screen.GetUINode("CurGems");
        UIGeneralNodeLink.Link(curGems, "playerinfo", "gems");
        
        UINode buyGems = screen.GetUINode( "BuyGems");
        // The buy button shows only when the passed MenuData asks for it; null hides it.
        buyGems.gameObject.SetActive(data != null && data.bShowBuyGems);
        UIEventListener eventListener = UIEventListener.Get( buyGems.gameObject);
        eventListener.onClick = OnBuyGems;
    }

    #region OnClick

    void OnBuyGems(GameObject obj)
    {
        // Buying gems is ignored while a quest command is pending and "questexplore" is the top
        // state.
        if(QuestEventMgr.Instance.HasCommand() && GetTopStateName() == "questexplore")
        {
            return;
        }

        Module.Goto("payment");
        SoundHelper.PlaySFX("UI/BuyGem");
    }
    #endregion

    #region Message handling

    private void OnPlaySFX(string name)
    {
        SoundHelper.PlaySFX(name);
    }

    private void OnStateActive(string id)
    {
        UpdateSoda();
    }

    private void OnSodaClick(GameObject go)
    {
        SODAImpl.Instance.OnBombClick();
    }

    private void UpdateSoda()
    {
        if (sodaNode != null)
        {
            // Shown only when the bomb visual is on and "chrome" is the top state; any other top
            // state hides it.
            sodaNode.gameObject.SetActive(SODAImpl.Instance.bombVisual && Facade.Instance.stateManager.GetTopStateName() == "chrome");
        }
    }

    #endregion
}
