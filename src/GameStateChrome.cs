using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.Net;
using FC.Scene;
using FC.State;
using FC.UI;

/// <summary>
/// Home: the lobby scene with the quest party's leader figures, the player's header, the event
/// center button and the sidebar menu to every module. The guild entry asks the server for the
/// player's guild and opens the guild screen, or the guild gate when the player has none. The back
/// key here asks to quit (EscapeResponseManager).
/// </summary>
public class GameStateChrome : GameState
{
    public const string StateName = "chrome";
    public const string DataStore_Chrome = "DataStore_Chrome";
    public const string SceneName = "chrome";

    private UIScreen screen;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    protected override void OnEnter(object data)
    {
        DataStoreClass<Dictionary<string, List<DeckItemVO>>> ds = CreateDataStoreClass<Dictionary<string, List<DeckItemVO>>>(DataStore_Chrome);
        ds.SetValue("leaders", PartyUtil.GetAllLeader(DeckProxy.PartyType.QUEST, true));

        screen = CreateScreen(StateName);
        UIGeneralNodeLink.Link(screen.GetUINode("ID_Name"), "playerinfo", "name");
        UIGeneralNodeLink.Link(screen.GetUINode("ID_Level"), "playerinfo", "level");
        UIGeneralNodeLink.Link(screen.GetUINode("ID_Gold"), "playerinfo", "gold");
        UIGeneralNodeLink.Link(screen.GetUINode("ID_Gems"), "playerinfo", "gems");
        ChromeApBpDataLink.Link(screen.GetUINode("ApBp"), "playerinfo", string.Empty, true);
        UIEventListener.Get(screen.GetUINode("EventCenterBtn").gameObject).onClick = OnEventCenter;
        PushScreen(screen, 10);

        Coroutines.Run(LoadScene(SceneName, OnSceneStart));
        GameStateEventCenter.ReqEventCenter(false, false);
        // The back key on home asks to quit; the manager that answers it is there from home on.
        EscapeResponseManager.CreateInstance();
    }

    protected override void OnShow()
    {
        SetMenuAndBackground();
        UpdateEventCenter();
    }

    protected override void OnPaused()
    {
        DisableState(GameStateMenu.StateName);
        DisableState(GameStateChatDialoge.StateName);
    }

    protected override void OnLeave()
    {
        UnloadScene(SceneName);
        DisableState(GameStateMenu.StateName);
        DisableState(GameStateChatDialoge.StateName);
        DeleteDataStore(DataStore_Chrome);
        screen = null;
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "getGuild" || !IsTopShow())
        {
            return false;
        }
        GuildVO guild = JSON.ParseObject<GuildVO>(data.ToString());
        if (guild.status == 1)
        {
            GameStateDownload.GotoState(GameStateGuildMain.StateName, guild, GuildCrestUtil.GetGuildCrestOtaPath(), false);
        }
        else
        {
            PushState(GameStateGuildGate.StateName, guild);
        }
        return true;
    }

    /// <summary>True while home is the top state and shown.</summary>
    public bool IsTopShow()
    {
        return isShow && isMyInTop();
    }

    public void GotoArena()
    {
        GotoState(Module.arena, null, false);
    }

    public void GotoGuild()
    {
        SendRequest(GetRequest("getGuild"));
    }

    /// <summary>Shows the event center button's mark while the event center holds events.</summary>
    public static void UpdateEventCenter()
    {
        GameStateChrome chrome = Facade.Instance.stateManager.GetState(StateName) as GameStateChrome;
        if (chrome == null || chrome.screen == null)
        {
            return;
        }
        EventCenterVO events = GetDataStore("EventCenterDataStore").GetValue(string.Empty) as EventCenterVO;
        bool hasEvents = events != null && events.EventItems != null && events.EventItems.Count > 0;
        chrome.screen.GetUINode("EventCenterMark").gameObject.SetActive(hasEvents);
    }

    private void OnSceneStart(SceneController sc)
    {
        ChromeController controller = sc.gameObject.AddComponent<ChromeController>();
        controller.InitChrome(sc, GetDataStore(DataStore_Chrome));
    }

    private void OnEventCenter(GameObject go)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GameStateEventCenter.ReqEventCenter(true, true, true);
    }

    /// <summary>
    /// The sidebar's first entries are where the tutorial's steps point at home (GameStateFTE):
    /// Menu_List[0] summon, [1] quest, [2] party, [4] arena.
    /// </summary>
    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("summon", "sidebar.chrome.summon", "GotoSummon");
        menuData.AddMenuItem("quest", "sidebar.chrome.quest", "GotoQuest");
        menuData.AddMenuItem("party", "sidebar.chrome.party", "GotoParty");
        menuData.AddMenuItem("upgrade", "sidebar.chrome.upgrade", "GotoUpgrade");
        menuData.AddMenuItem("arena", "sidebar.chrome.arena", null, OnModule);
        menuData.AddMenuItem("inventory", "sidebar.chrome.inventory", null, OnModule);
        menuData.AddMenuItem("shop", "sidebar.chrome.shop", "GotoShop");
        menuData.AddMenuItem("guild", "sidebar.chrome.guild", null, OnModule);
        menuData.AddMenuItem("mail", "sidebar.chrome.mail", null, OnModule);
        menuData.AddMenuItem("settings", "sidebar.chrome.settings", null, OnModule);
        menuData.AddMenuItem("help", "sidebar.chrome.help", "GotoHelp");
        menuData.bShowBuyGems = true;
        ActiveState(GameStateMenu.StateName, menuData, true);
        ActiveState(GameStateBackground.StateName, GameStateBackground.BackgroundHomeData, true);
        ActiveState(GameStateChatDialoge.StateName);
    }

    /// <summary>The sidebar entries without a common action open their module by its name.</summary>
    private void OnModule(GameStateMenu.MenuDataItem item)
    {
        switch (item.spriteName)
        {
            case "guild":
                Module.Goto(Module.Guild);
                break;
            case "arena":
                Module.Goto(Module.arena);
                break;
            // The menu's "GotoInventory" is the shop's way in: its back returns to the shop.
            case "inventory":
                GotoState("inventory", null, false);
                break;
            case "mail":
                Module.Goto(Module.mailbox);
                break;
            case "settings":
                Module.Goto(Module.Setting);
                break;
        }
    }
}
