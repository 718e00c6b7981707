/*
 * Drives the quest map screen: OnEnter builds the UI and data links, then map, area and level
 * requests go out and OnNetEvent routes their replies to handlers that update the view. Replies
 * are written into two JSON data stores, one for normal areas and one for city events, which the
 * linked UI nodes read. mStep tracks which view is showing and drives the back button and which
 * panels are active. Static fields such as cityName, cityList, cityLevel and mSendUpdateAreaMsg
 * let other code pick what opens on the next entry or ask for a refresh on return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coroutines = FC.Coroutines;
using DataSubscriber = FC.DS.DataSubscriber;
using Debug = FC.Debug;
using GameState = FC.State.GameState;
using JProperty = Newtonsoft.Json.Linq.JProperty;
using JToken = Newtonsoft.Json.Linq.JToken;
using UICamera = FC.UI.UICamera;
using UIDragPanel = FC.UI.UIDragPanel;
using UIEventListener = FC.UI.UIEventListener;
using UIGeneralNodeLink = FC.UI.UIGeneralNodeLink;
using UIManager = FC.UI.UIManager;
using UINode = FC.UI.UINode;
using UIScreen = FC.UI.UIScreen;
using UITimer = FC.UI.UITimer;
using UnityEngine;


class QuestMainState : GameState
{
    public const string StateName = "questmain";
    public const string Area_Data_Store_Name = "areaUpdate";
    public const string DataStore_CityEventArea = "cityeventArea";
    /// <summary>
    /// Divisor in the zoom step: the pinch delta, already divided by pixel density, is divided by
    /// this to give a relative scale change.
    /// </summary>
    private const int mScale_Speed = 1000;

    private UIScreen questmain;
    private UIDragPanel mQuestPanelNode;
    private static string mCurrentExploreLevel;
    private UINode mAreaNode;
    private UINode mLevelNode;
    private UINode mCityLevelNode;
    /// <summary>
    /// Static, and true only between OnEnter and OnLeave; OnNetEvent and the delayed coroutines
    /// check it so late replies and timers do nothing after leaving.
    /// </summary>
    private static bool mInStack = false;
    private bool mFromQuestExploer = false;
    private QuestMainDataLink mMainDataLink;
    private QuestInfoPanelDataLink mPanelInfoDataLink;
    public static bool mSendUpdateAreaMsg = false;

    private bool mCityEventMode = false;
    private bool mShowRankMenu = false;
    private UITimer mCityEventTimer;

    public static int mCurrentLevelCost = 0;
    private Vector2 mCenterPos = Vector2.zero;
    public static string cityName = string.Empty;
    public static string cityLevel = string.Empty;
    public static string cityList = string.Empty;

    /// <summary>
    /// Lower bound for map zoom; the 0.4 default is replaced by DeteminMapScale on every OnEnter.
    /// </summary>
    private static float mMinMapScale = 0.4f;

    /// <summary>
    /// Which view is showing; OnReturnClick steps back through it and the reply handlers move it
    /// between all maps and one map.
    /// </summary>
    private QuestStep mStep = QuestStep.QS_NONE;

    public enum QuestStep
    {
        QS_NONE = 0,
        QS_SHOW_ALL_MAPS = 1,
        QS_SHOW_ONE_MAP = 2,
        QS_EXPLORE_MAP = 3,
    }

    public enum QuestType
    {
        normal = 0,
        boss = 1,
        cityEvent = 2,
    }
    public override string id
    {
        get { return StateName; }
    }

    public static string currentExploreLevel
    {
        get { return mCurrentExploreLevel; }
    }

    public override void Initialize()
    {
        // One store holds normal area replies and the other city event area replies; links made in
        // OnEnter bind to them by these names.
        CreateDataStoreJson(Area_Data_Store_Name);
        CreateDataStoreJson(DataStore_CityEventArea);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
    protected override void OnEnter(object data)
    {
        // Sets mMinMapScale for the current screen size before the zoom handlers are wired.
        DeteminMapScale();
        SendMapListMsg();
        mCityEventMode = false;
        mShowRankMenu = false;
        questmain = CreateScreen(StateName);
        UINode tmpNode = questmain.GetUINode("questPanel");
        mQuestPanelNode = tmpNode as UIDragPanel;
        UIEventListener.Get((mQuestPanelNode as UIDragPanel).gameObject).onEnlager = OnMapEnlager;
        UIEventListener.Get((mQuestPanelNode as UIDragPanel).gameObject).onLessen = OnMapLessen;
        // Pinch events go to the quest panel; OnPaused and OnLeave clear this and OnContinued
        // restores it.
        UICamera.scaleEventObject = (mQuestPanelNode as UIDragPanel).gameObject;
        mMainDataLink = QuestMainDataLink.Link(tmpNode, "mapList", "maps");
        mMainDataLink.SendAreaMsg = SendAreaMsg;
        // SetCityEventCenter works through mMainDataLink, so it comes after the link is made.
        if (cityName == "cityEvent")
        {
            SetCityEventCenter();
        }
        // Syncs the map list and player info panel after a 0.4 second delay, only if the state is
        // still entered then.
        Coroutines.Run(UpdateMapChild(0.4f));
        tmpNode = questmain.GetUINode("ql_reward_item_root");
        CommonItemListDataLink commonLink = CommonItemListDataLink.Link(tmpNode, Area_Data_Store_Name, "collectFullRewards", true);
        commonLink.ItemClickFunction = OnRewardClick;
        tmpNode = questmain.GetUINode("quest_level_info");
        LevelInfoDataLink.Link(tmpNode, Area_Data_Store_Name, string.Empty).SetParent(this);
        tmpNode = questmain.GetUINode("quest_citylevel_info");
        CityEventLefelInfoLink.Link(tmpNode, DataStore_CityEventArea, string.Empty).SetParent(this);
        mCityLevelNode = tmpNode;
        mAreaNode = questmain.GetUINode("quest_area_info");
        mLevelNode = questmain.GetUINode("quest_level_info");
        tmpNode = questmain.GetUINode("goldNum");
        UIGeneralNodeLink.Link(tmpNode, "playerinfo", "gold");
        tmpNode = questmain.GetUINode("infoPanel");
        mPanelInfoDataLink = QuestInfoPanelDataLink.Link(tmpNode, "playerinfo", string.Empty);
        tmpNode = questmain.GetUINode("APProgress");
        UIEventListener tmpUIEventListener = UIEventListener.Get(tmpNode.gameObject);
        tmpUIEventListener.onClick = QuestEventMgr.Instance.OnClickAp;
        tmpNode = questmain.GetUINode("BPProgress");
        tmpUIEventListener = UIEventListener.Get(tmpNode.gameObject);
        tmpUIEventListener.onClick = QuestEventMgr.Instance.OnClickBp;
        tmpNode = questmain.GetUINode("qm_cityevent_rewardbtn");
        UIEventListener.Get(tmpNode.gameObject).onClick = OnClickCityEventReward;
        mCityEventTimer = questmain.GetUINode("qm_cityevent_timer") as UITimer;

        PushScreen(questmain, 10);
        // Returning from exploring a level: the area stored in the normal store is requested again
        // and the one-map view is chosen.
        if (data != null && data.ToString() == "fromQuestExplore")
        {
            string areaID = GetDataStore(Area_Data_Store_Name).GetValue("id").ToString();
            if (areaID != null)
            {
                SendAreaMsg(areaID);
            }
            mStep = QuestStep.QS_SHOW_ONE_MAP;
            mFromQuestExploer = true;
        }
        else if (!string.IsNullOrEmpty(cityList))
        {
            SendAreaMsg(cityList);
            mStep = QuestStep.QS_SHOW_ONE_MAP;
        }
        else if (!string.IsNullOrEmpty(cityLevel))
        {
            // The area id is everything before the last underscore; for example "3_7" requests
            // area "3" and then enters level "3_7".
            int lastIndex = cityLevel.LastIndexOfAny(new char[] { '_' });
            string cityListParam = cityLevel.Substring(0, lastIndex);
            SendAreaMsg(cityListParam);
            SendEnterLevelMsg(cityLevel);
            mStep = QuestStep.QS_SHOW_ALL_MAPS;
        }
        else
        {
            mStep = QuestStep.QS_SHOW_ALL_MAPS;
        }

        
        // This check runs after the chain above, and its else branch sets mStep to
        // QS_SHOW_ALL_MAPS, so for any data other than "fromCityEventExplore" the step leaving
        // OnEnter is QS_SHOW_ALL_MAPS.
        if (data != null && data.ToString() == "fromCityEventExplore")
        {
            string areaID = GetDataStore(DataStore_CityEventArea).GetValue("id").ToString();
            if (areaID != null)
            {
                SendAreaMsg(areaID, "cityEvent");
            }
            mStep = QuestStep.QS_SHOW_ONE_MAP;
            mFromQuestExploer = true;
        }
        else
        {
            mStep = QuestStep.QS_SHOW_ALL_MAPS;
        }
       
        SetMenu2();
        mInStack = true;

        // Cleared so a requested city list or level opens only on this entry.
        cityLevel = string.Empty;
        cityList = string.Empty;

    }

    protected override void OnLeave()
    {
        cityList = string.Empty;
        cityLevel = string.Empty;
        // Leaving also clears cityName, so the city event centering in OnEnter does not repeat on
        // the next entry.
        cityName = string.Empty;
        
        questmain = null;
        UICamera.scaleEventObject = null;
        ClearScreens();
        CloseMenu();
        mInStack = false;
    }

    protected override void OnPaused()
    {
        // While another state is on top, pinch routing, sidebar and chat are turned off;
        // OnContinued turns them back on through SetMenu2.
        UICamera.scaleEventObject = null;
        DisableState("menu");
        DisableState("ChatDialoge");
    }

    protected override void OnContinued(string prevID)
    {
        UICamera.scaleEventObject = (mQuestPanelNode as UIDragPanel).gameObject;
        SetMenu2();
        if (mSendUpdateAreaMsg)
        {
            // The static flag is cleared before the re-request, so the refresh runs once for each
            // time it is set.
            mSendUpdateAreaMsg = false;
            string areaID = GetDataStore(Area_Data_Store_Name).GetValue("id").ToString();
            if (areaID != null)
            {
                SendAreaMsg(areaID);
            }
            Coroutines.Run(UpdateMapChild(0.4f));
            mMainDataLink.SycAllChild();
        }
    }

    public void SendMapListMsg()
    {
        // No map list request is sent during FTE.
        if (GameStateFTE.IsInFte)
        {
            return;
        }
        FC.Net.Request request = GetRequest("mapUpdate");
        request.AddData("id", "1");
        SendRequest(request);
    }

    private bool OnQuestEnter(JToken data)
    {

        // Goes to questexplore with the level last sent by SendEnterLevelMsg or
        // SendCityEventEnterLevelMsg, only when this state is on top; it returns false in both
        // cases.
        if (isMyInTop())
        {

            GameState.GotoState("questexplore", mCurrentExploreLevel);
            return false;
        }
        return false;
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        // Replies are ignored while the state is not entered; otherwise the reply id picks the
        // handler, and unknown ids return false.
        if (!mInStack)
        {
            return false;
        }

        switch (id)
        {
            case "mapUpdate":
                return OnMapUpdate(data);
            case Area_Data_Store_Name:
                return OnAreaUpdate(data);
            case "claimFullReward":
                return OnClaimFullReward(data);
            case "cityEventGetArea":
                return OnCityAreaUpdate(data);
        }
        return false;
    }

    private bool OnMapUpdate(JToken data)
    {

        // The reply contents are not read; the view only returns to all maps when the screen is
        // shown and no level is being explored, and SetMenu2 runs only if the step was not already
        // all maps.
        if (isShow && mStep != QuestStep.QS_EXPLORE_MAP)
        {
            ActiveAreaNode(false);
            if (mStep != QuestStep.QS_SHOW_ALL_MAPS)
            {
                SetMenu2();
            }
            mStep = QuestStep.QS_SHOW_ALL_MAPS;
        }
        return true;
    }

    private bool OnAreaUpdate(JToken data)
    {
        // Both flags are cleared before ActiveAreaNode, which picks the normal or the city level
        // node from mCityEventMode, and before SetMenu2, which drops the rank entry.
        mCityEventMode = false;
        mShowRankMenu = false;
        
        if (mStep != QuestStep.QS_EXPLORE_MAP)
        {
            ActiveAreaNode(true);
            mStep = QuestStep.QS_SHOW_ONE_MAP;
        }
        if (isShow)
        {
            // Rebinds the area list to the normal store and its level clicks to SendEnterLevelMsg,
            // replacing any city event binding.
            LevelListDataLink.Link(mAreaNode, Area_Data_Store_Name, "areas");
            LevelListDataLink.SetEnterLevelMsg(mAreaNode, SendEnterLevelMsg);
            SetMenu2();
        }
            
        // The whole reply replaces the root of the normal area store.
        GetDataStore(Area_Data_Store_Name).SetValue(string.Empty, data);
        // After returning from exploring, the map list is resynced against the new area data.
        if (mFromQuestExploer && mMainDataLink)
        {
            mMainDataLink.Sync();
        }
        return true;
    }

    private bool OnCityAreaUpdate(JToken data)
    {
        // Both flags are set so ActiveAreaNode shows the city level node and SetMenu2 adds the
        // rank entry.
        mCityEventMode = true;
        mShowRankMenu = true;
        if (mStep != QuestStep.QS_EXPLORE_MAP)
        {
            ActiveAreaNode(true);
            mStep = QuestStep.QS_SHOW_ONE_MAP;
        }

        GetDataStore(DataStore_CityEventArea).SetValue(string.Empty, data);
        if (isShow)
        {
            LevelListDataLink.Link(mAreaNode, DataStore_CityEventArea, "areas");
            LevelListDataLink.SetEnterLevelMsg(mAreaNode, SendCityEventEnterLevelMsg);
            JToken tmpJson = data.SelectToken("extraCityDetails");
            // A positive countdown shows the timer counting down from that value; zero or less
            // hides it.
            int countdown = tmpJson.Value<int>("countdown");
            if (countdown > 0)
            {
                mCityEventTimer.gameObject.SetActive(true);
                mCityEventTimer.SetTimer(countdown, UITimer.TimerFormat.Hour_Min_Sec_Palce3);
            }
            else
            {
                mCityEventTimer.gameObject.SetActive(false);
            }
            SetMenu2();
        }

        return true;
    }

    public static bool CanShowBossList()
    {
        // The boss sidebar entry depends only on BossListState.hasNormalBoss.
        return BossListState.hasNormalBoss;
    }

    private bool OnClaimFullReward(JToken data)
    {
        // Only a reply carrying claimFullRewards updates the store, and the value is read as a
        // string.
        if (data != null && data.SelectToken("claimFullRewards") != null)
        {
            GetDataStore(Area_Data_Store_Name).SetValue("claimFullRewards", data.Value<string>("claimFullRewards"));
        }

        return true;
    }

    public void SendReciveReworadMsg(string mapId)
    {
        FC.Net.Request request = GetRequest("claimFullReward");
        // Nothing is sent when no request object is returned or mapId is empty.
        if (request != null && !string.IsNullOrEmpty(mapId))
        {
            request.AddData("id", mapId);
            SendRequest(request);
        }
    }

    public static float MinMapScale
    {
        get{ return mMinMapScale; }
    }

    private void DeteminMapScale()
    {
        // Takes the larger of the width and height ratios to 1920x1454; for example 960x727 gives
        // 0.5, and 1280x1454 gives max(0.667, 1) = 1, leaving no room to zoom out.
        float perWidth = UnityEngine.Mathf.Max(UIManager.ScreenSize.x / 1920f, UIManager.ScreenSize.y / 1454f);
        Debug.Log("=================== {0}", perWidth);
        mMinMapScale = perWidth;
        
    }

    private void OnMapEnlager(GameObject go, float delta)
    {
        if (GameStateFTE.IsInFte)
        {
            return;
        }

        Vector2 scale = mQuestPanelNode.GetChildScaleSize();
        // Stops once both axes are at full size; otherwise the scale grows by itself times delta /
        // PixelDensity / 1000, so delta 200 at density 2 takes 0.5 to 0.55 before clamping to
        // [mMinMapScale, 1].
        if (scale.x >= 1 && scale.y >= 1)
        {
            return;
        }
        scale = scale + (scale * (delta / UIScreen.PixelDensity / mScale_Speed));
        scale.x = UnityEngine.Mathf.Clamp(scale.x, mMinMapScale, 1);
        scale.y = UnityEngine.Mathf.Clamp(scale.y, mMinMapScale, 1);
        // The same relative step is passed along with the clamped scale; true marks this as the
        // enlarge direction.
        mQuestPanelNode.SetChildScale(scale, true, (delta / UIScreen.PixelDensity / mScale_Speed));

    }

    private void OnMapLessen(GameObject go, float delta)
    {
        if (GameStateFTE.IsInFte)
        {
            return;
        }

        Vector2 scale = mQuestPanelNode.GetChildScaleSize();
        // Stops once both axes are at the minimum; the formula matches OnMapEnlager, so the scale
        // only shrinks when delta is negative.
        if (scale.x <= mMinMapScale && scale.y <= mMinMapScale)
        {
            return;
        }
        scale = scale + (scale * (delta / UIScreen.PixelDensity / mScale_Speed));
        scale.x = UnityEngine.Mathf.Clamp(scale.x, mMinMapScale, 1);
        scale.y = UnityEngine.Mathf.Clamp(scale.y, mMinMapScale, 1);
        mQuestPanelNode.SetChildScale(scale, false, (delta / UIScreen.PixelDensity / mScale_Speed));
    }

    private void SetMenu2()
    {
        GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
        // The rank entry needs both flags; OnReturnClick clears mShowRankMenu when going back to
        // all maps, which removes it.
        if (mCityEventMode && mShowRankMenu)
        {
            menu.AddMenuItem("ladder", "sidebar.cityevent.rank", null, OnClickCityEventRank, false, false, false);
        }
        // Home and back are always present, with boss between them only when CanShowBossList is
        // true.
        menu.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome, false, false, false);
        if (CanShowBossList())
        {
            menu.AddMenuItem("boss", "sidebar.quest.boss", null, OnClickBossList, false, true,false);
        }
        menu.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick, false, false, false);
        menu.bShowBuyGems = true;
        ActiveState("menu", menu, true);
        ActiveState("ChatDialoge", null, false);
    }

    private void CloseMenu()
    {
        DisableState("menu");
        DisableState("ChatDialoge");
    }
    private void ActiveAreaNode(bool active)
    {
        if (mAreaNode != null)
        {
            mAreaNode.gameObject.SetActive(active);
        }

        // In city event mode the city level node follows active and the normal level node is
        // always hidden; otherwise the roles are swapped.
        if (mCityEventMode)
        {
            if (mCityLevelNode != null)
            {
                mCityLevelNode.gameObject.SetActive(active);
            }
            if (mLevelNode != null)
            {
                mLevelNode.gameObject.SetActive(false);
            }
        }
        else
        {
            if (mLevelNode != null)
            {
                mLevelNode.gameObject.SetActive(active);
            }
            if (mCityLevelNode != null)
            {
                mCityLevelNode.gameObject.SetActive(false);
            }
        }

        // The FTE event is only sent when the area panel is being shown.
        if(active)
        {
            SendEvent("FTE_Event_Msg", "ShowAreaList");
        }
    }

    private void ActiveQuestPanelNode(bool active)
    {
        if (mQuestPanelNode != null)
        {
            mQuestPanelNode.gameObject.SetActive(active);
        }
    }

    public void SendAreaMsg(string param, string cityMapType = "")
    {
        // During offline FTE, FTE messages are emitted instead of any network request.
        if (GameStateFTE.IsOfflineFte)
        {
            GameStateFTE.EmitFTEMsgs(1, 50);
            return;
        }
        // cityMapType picks the action: "guild" pushes GuildSummonBoss, "cityEvent" sends
        // cityEventGetArea keyed by eventId, and anything else sends areaUpdate keyed by id, whose
        // reply OnNetEvent routes to OnAreaUpdate.
        if (cityMapType.Equals("guild"))
        {
            GameState.PushState("GuildSummonBoss");
            return;
        }
        if (cityMapType.Equals("cityEvent"))
        {
            FC.Net.Request requestCityEventArea = GetRequest("cityEventGetArea");
            requestCityEventArea.AddData("eventId", param);
            SendRequest(requestCityEventArea);
            return;
        }

        FC.Net.Request request = GetRequest(Area_Data_Store_Name);
        request.AddData("id", param);
        SendRequest(request);
    }

    public void SendEnterLevelMsg(string param)
    {
        if (GameStateFTE.IsOfflineFte)
        {
            GameStateFTE.EmitFTEMsgs(1, 60);
            return;
        }
        FC.Net.Request request = GetRequest("questEnter");
        request.AddData("id", param);
        SendRequest(request);
        // Remembered for OnQuestEnter, which passes it to questexplore.
        mCurrentExploreLevel = param;
    }

    private void SendCityEventEnterLevelMsg(string param)
    {
        // Unlike SendEnterLevelMsg, this city event variant has no offline FTE check.
        FC.Net.Request request = GetRequest("cityEventEnterArea");
        request.AddData("id", param);
        SendRequest(request);
        mCurrentExploreLevel = param;
    }

    private void OnReturnClick(GameStateMenu.MenuDataItem go)
    {
        // Back button: all maps leaves for chrome, exploring returns to one map, and one map
        // returns to all maps and hides the rank entry.
        if (mStep == QuestStep.QS_SHOW_ALL_MAPS)
        {
            mStep = QuestStep.QS_NONE;
            ActiveAreaNode(false);
            GameState.GotoState("chrome");
        }
        else if (mStep == QuestStep.QS_EXPLORE_MAP)
        {
            ActiveAreaNode(true);
            mStep = QuestStep.QS_SHOW_ONE_MAP;
        }
        else if (mStep == QuestStep.QS_SHOW_ONE_MAP)
        {
            ActiveAreaNode(false);
            mStep = QuestStep.QS_SHOW_ALL_MAPS;
            mShowRankMenu = false;
            SetMenu2();
        }
    }

    void OnClickCityEventRank(GameStateMenu.MenuDataItem obj)
    {
        FC.Net.Request request = GetRequest("cityEventGetRankList");
        // The event id comes from the city event store; the rank dialog state is pushed before the
        // request is sent.
        string eventId = GetDataStore(DataStore_CityEventArea).GetValue("id").ToString();
        if (eventId != null)
        {
            request.AddData("eventId", eventId);
        }
        else
        {
            return;
        }
        GameState.PushState(CityEventRankDialogState.StateName, eventId);
        SendRequest(request);
    }

    private void OnReturnHome(GameStateMenu.MenuDataItem obj)
    {
        GameState.GotoState("chrome");
    }

    private void OnClickBossList(GameStateMenu.MenuDataItem obj)
    {
        GameState.PushState("bosslist");
    }

    IEnumerator UpdateMapChild(float val)
    {
        // Waits val seconds, then syncs only if the state was not left in the meantime.
        yield return new WaitForSeconds(val);
        if (mInStack)
        {
            mMainDataLink.Sync();
            mPanelInfoDataLink.Sync();
        }
        yield return null;
    }

    IEnumerator WaitUpdateData(float val, JToken data)
    {
        // After the delay, writes data into the normal area store, only if the state is still
        // entered.
        yield return new WaitForSeconds(val);
        if (mInStack)
        {
            GetDataStore(Area_Data_Store_Name).SetValue(string.Empty, data);
        }
        yield return null;
    }

    private void OnRewardClick(int index, DeckItemVO vo)
    {

        // Null items are ignored; otherwise the card's profile state is pushed with it.
        if (vo != null)
        {
            Debug.Log("ShowCardDetail  " + vo.gid + vo.name);
            var detailInfo = new CardProfileData();
            detailInfo.item = vo;
            GameState.PushState("CardProfile", detailInfo);
        }
    }

    void OnClickCityEventReward(UnityEngine.GameObject go)
    {
        FC.Net.Request request = GetRequest("cityEventGetRankRwards");
        // As with the rank entry, the reward state is pushed with the event id before the request
        // is sent.
        string eventId = GetDataStore(DataStore_CityEventArea).GetValue("id").ToString();
        if (eventId != null)
        {
            request.AddData("eventId", eventId);
        }
        else
        {
            return;
        }
        GameState.PushState(CityEventRewardState.StateName, eventId);
        SendRequest(request);
    }

    public void SetCityEventCenter()
    {
        // mMainDataLink is null until the first OnEnter creates it, so the call is skipped before
        // then.
        if (mMainDataLink != null)
        {
            mMainDataLink.SetCityEventCenter();
        }
    }
}
