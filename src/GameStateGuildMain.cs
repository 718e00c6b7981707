/*
 * Drives the guild screen as a game state with four tabs: main, members, leaderboard and options.
 * Entry takes a GuildVO, registers the data stores, builds and localizes the UI, loads the crest
 * preview and shows the main tab. Each tab sends its own requests and OnNetEvent routes the
 * replies; a "getGuild" reply is applied according to curPageType, so one request refreshes
 * whichever tab is open. Opening the members tab chains "getMembers" then "getGuild", and the list
 * is drawn only on the second reply. Switching away from the main or options tab, or leaving
 * through the back, shop or boss entries, first sends any announcement, title, join type or
 * description edits that differ from cached copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using FC;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// State shared across tabs: guildData is replaced by each successful getGuild reply and is read by
/// the members tab, the action bar, the option save and the announcement save, so those paths
/// assume it already holds guildInfo.
/// </summary>
internal class GameStateGuildMain : GameState
{
    // all the request data class
    private GuildVO guildData = null;
    /// <summary>
    /// Set by refreshMemberPage from a getMembers reply; setMembersPageContent does nothing until
    /// both this and guildData are present.
    /// </summary>
    private GuildMembersVO membersData = null;
    /// <summary>
    /// Last "lookupGuild" reply; its nextPage decides whether setLeaderBoardPageContent clears its
    /// cache and is sent as the page of the next show-more request.
    /// </summary>
    private GuildLookupVO leaderBoardData = null;
    /// <summary>
    /// Filled by a getGuild reply while the options tab is open; it gates the countdown in
    /// HandleClick and supplies the guild id, the expiry times and the current titles used by the
    /// option code.
    /// </summary>
    private GuildOptionVO optionData = null;
    /// <summary>
    /// The disband and undisband replies are parsed only to decide which of the two option panels
    /// to show.
    /// </summary>
    private GuildDisbandVO disbandData = null;
    private GuildUndisbandVO undisbandData = null;

    /// <summary>
    /// Used both as this state's id and as the screen name passed to CreateScreen.
    /// </summary>
    public const string StateName = "GuildMain";
    /// <summary>
    /// UI lists are linked to these stores by name; all four are created on entry and deleted in
    /// unregisterDataStore.
    /// </summary>
    public const string DataStore_GuildEvents = "DataStoreGuildEvents";
    public const string DataStore_GuildMembers = "DataStoreGuildMembers";
    private const string DataStore_GuildLeaderBoard = "DataStore_GuildLeaderBoard";
    private const string DataStore_GuildLeaderSortKey = "DataStore_GuildLeaderSortKey";

    // global list cache
    private GuildItemDataList leaderItemList = null;

    public const int LOOKUP_COUNT = 16;
    public const int DEFAULT_SERRCH_TYPE = 1;

    /// <summary>
    /// NULL is set while the UI is built on entry, so the leaderboard requests fired during setup
    /// are dropped by GetLeaderBoardDataRequest, which only sends on LEADER.
    /// </summary>
    enum PageType
    {
        MAIN = 0,
        MEMBER,
        LEADER,
        OPTIONS,
        NULL,
    }

    /// <summary>
    /// Values start at 1 because they are compared with, and sent as, the guild's integer joinType.
    /// </summary>
    enum JoinType
    {
        ANY = 1,
        APPROVAL,
        INVITE,
    }

    /// <summary>
    /// preSetting holds the titles and join type last loaded or sent, curSetting what the option
    /// labels show now; saveOptionsSetting sends a request only when the two differ.
    /// </summary>
    private OptionsSetting preSetting = new OptionsSetting();
    private OptionsSetting curSetting = new OptionsSetting();
    /// <summary>
    /// Description last loaded or sent, compared with the label to decide whether an editDesc
    /// request is needed.
    /// </summary>
    private string op_descCache;

    /// <summary>
    /// Zero means no member is selected; OnGuildMemberSelected sets these and the action handlers
    /// and confirmation callbacks read them.
    /// </summary>
    private int selectedPlayerUid = 0;
    private string selectedPlayerName = string.Empty;
    private int selectedPlayerMemType = 0;
    /// <summary>
    /// Announcement text as last shown or sent, which may be the localized placeholder when the
    /// guild has none.
    /// </summary>
    private string annouceCache;

    /// <summary>
    /// Crest ids copied from the latest guild info and passed to the preview renderer.
    /// </summary>
    CrestSetting curCrestSetting = new CrestSetting();

    /// <summary>
    /// Countdown for a pending disband: _remainTime is the whole seconds left, _deltaTime the
    /// fraction of a second carried between frames, and bUpdateCountDown whether the options tab
    /// armed it.
    /// </summary>
    private bool bUpdateCountDown;
    private float _deltaTime;
    private int _remainTime;

    /// <summary>
    /// Gives each instance empty strings, fresh option and crest settings, JoinType.ANY and a new
    /// mail object before any entry.
    /// </summary>
    public GameStateGuildMain()
    {
        latestSearchKey = string.Empty;
        preSetting = new OptionsSetting();
        curSetting = new OptionsSetting();
        op_descCache = string.Empty;
        selectedPlayerName = string.Empty;
        annouceCache = string.Empty;
        curCrestSetting = new CrestSetting();
        curJoinType = JoinType.ANY;
        mailData = new MailItemVO();
    }

    public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Expects the GuildVO of the player's guild as data and logs and pops the state when it is not
    /// one. The order of the steps matters: the stores exist before any list is linked in
    /// initUIElement, curPageType is NULL while the leaderboard UI initializes, and the crest
    /// prefab is awaited before setMainPageContent draws into it.
    /// </summary>
    protected override IEnumerator OnEnterAsync(object data)
    {
        // first check guild data
        guildData = (data as GuildVO);
        // The cast with as yields null for any other data type as well as for a null argument.
        if (guildData == null)
        {
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildGate!");
            base.PopState();
        }

        //common stuffs
        registerDataStore();

        // If the screen cannot be created, entry stops here and nothing is shown.
        UIScreen root = base.CreateScreen(GameStateGuildMain.StateName);
        if (root == null)
        {
            yield break;
        }

        // ready to go
        curPageType = PageType.NULL;

        // A fresh leaderboard row cache and a reset crest-edit flag for each entry; curPageType
        // was set to NULL just above so the sort key and direction setup inside initUIElement
        // sends no leaderboard request.
        leaderItemList = new GuildItemDataList();
        GameStateGuildEditCrest.bFirstTimeEditCrest = false;

        // init all kinds of UI elements
        initUIElement(root);
		// Waits for the crest preview prefab to load; mp_crestPreview is read only afterwards
		// because setMainPageContent updates the crest through it.
		yield return FC.Coroutines.Run(UIHelper.SetOTAPrefabAsync(refCrestPreview, GuildCrestUtil.OTA_CrestPreviewPath));
        mp_crestPreview = refCrestPreview.refObject;

        // default content;
        resetUIState();
        // The main tab is filled from the GuildVO passed in, without waiting for a fresh getGuild
        // reply.
        curPageType = PageType.MAIN;
        mainCheckBtn.gameObject.SetActive(true);
        mainPage.gameObject.SetActive(true);
        setMainPageContent(guildData);

        // Builds the side menu without the reward entry, since the leaderboard tab is not open
        // yet.
        setMenu();

        // Only the fixed captions listed in fixAllUIHardCodeStr are replaced; data labels were
        // already filled above.
        fixAllUIHardCodeStr(root);

        // Pushed on layer 10, the layer OnLeave pops.
        PushScreen(root, 10);
        // Tells the tutorial event channel that the main guild tab is visible; the other tabs send
        // their own names.
        base.SendEvent("FTE_Event_Msg", "showGuildMain");
        }

    /// <summary>
    /// Replaces the fixed captions of all four tabs with localized text, pairing each node path
    /// with its string key; a null root does nothing.
    /// </summary>
    private void fixAllUIHardCodeStr(UINode root)
    {
        if (root == null)
        {
            return;
        }

        // navigation label
        fixHardCodeStr(root, "guild_mp_mainlabel", "guild.main.page.main");
        fixHardCodeStr(root, "guild_mp_memlabel", "guild.main.page.members");
        fixHardCodeStr(root, "guild_lp_leaderlabel", "guild.main.page.leaderborder");
        fixHardCodeStr(root, "guild_op_optionlabel", "guild.main.page.options");
        // main page
        fixHardCodeStr(root, "mp_GoldLabel", "guild.main.mp.gold");
        fixHardCodeStr(root, "mp_MightLabel", "guild.main.mp.might");
        fixHardCodeStr(root, "mp_MemberLabel", "guild.main.mp.members");
        fixHardCodeStr(root, "mp_GiftLvLabel", "guild.main.mp.guildlv");
        fixHardCodeStr(root, "mp_TitleLabel", "guild.main.mp.title");
        fixHardCodeStr(root, "mp_ExploitLabel", "guild.main.mp.medallion");
        // member page
        fixHardCodeStr(root, "memp_GuildNameLabel", "guid.main.members.playerName");
        fixHardCodeStr(root, "memp_Titlelabel", "guid.main.members.title");
        fixHardCodeStr(root, "memp_levellabel", "guid.main.members.level");
        fixHardCodeStr(root, "memp_loginLabel", "guid.main.members.lastLogin");
        fixHardCodeStr(root, "memp_MemberLable", "guild.title.member");
        // leaderboard page
        fixHardCodeStr(root, "lp_guildname", "guild.join.guildname");
        fixHardCodeStr(root, "lp_members", "guild.main.leaderboard.members");
        fixHardCodeStr(root, "lp_RankLable", "guild.main.leaderboard.rank");
        // option page
        fixHardCodeStr(root, "op_GuildJoinTypeLabel", "guild.main.options.jointype");
        fixHardCodeStr(root, "op_AnyJoinLabel", "guild.create.jointype.any");
        fixHardCodeStr(root, "op_ApprovalLabel", "guild.create.jointype.approval");
        fixHardCodeStr(root, "op_InviteLabel", "guild.create.jointype.invite");
        fixHardCodeStr(root, "op_GuildTitleLabel", "guild.main.options.guildtitles");
        fixHardCodeStr(root, "op_descriptionLabel", "guild.main.options.desc");
    }

    /// <summary>
    /// Finds the node under root, casts it to a label and sets the localized text; every path
    /// passed in is expected to name a UILabel.
    /// </summary>
    private void fixHardCodeStr(UINode root, string nodePath, string keyStr)
    {
        UILabel targetNode = root.GetUINode(nodePath) as UILabel;
        string uiStr = StringUtil.GetString(keyStr);
        targetNode.SetData(uiStr);
    }

    /// <summary>
    /// Runs each frame; its only work is advancing the disband countdown.
    /// </summary>
    public override void OnUpdate()
    {
        HandleClick();
    }

    /// <summary>
    /// Advances the disband countdown rather than handling clicks: frame times add up in _deltaTime
    /// and each time the sum passes one second, one second is taken off both counters and the
    /// labels are redrawn.
    /// </summary>
    private void HandleClick()
    {
        // Once _remainTime reaches zero no further ticks happen; the last tick has already drawn
        // zero.
        if (!bUpdateCountDown || optionData == null || optionData.guildInfo == null || _remainTime == 0)
        {
            return;
        }

        _deltaTime += FC.Time.deltaTime;
        // Strictly greater than one, and at most one tick per frame: frames of 0.4 s give 0.4,
        // 0.8, 1.2, then a tick leaving 0.2 carried; a 2.5 s stall ticks once and leaves 1.5,
        // which ticks again on the next frame.
        if (_deltaTime > 1)
        {
            _remainTime--;
            _deltaTime--;
            SetDownCounting(_remainTime);
        }
    }

    /// <summary>
    /// Formats the seconds with a comma separator and splits on commas, sending the first three
    /// pieces to the hour, minute and second labels; fewer than three pieces, or any missing label,
    /// leaves the labels unchanged.
    /// </summary>
    void SetDownCounting(int timeLeft)
    {
        string timeString = GlobalInfoUtil.ts2HSMWithUnit(timeLeft, ",", false);
        string[] timeSegs = timeString.Split(',');

        if (timeSegs.Length >= 3 &&
            op_hourLabel != null &&
            op_minuteLabel != null &&
            op_secondLabel != null)
        {
            op_hourLabel.SetData(timeSegs[0]);
            op_minuteLabel.SetData(timeSegs[1]);
            op_secondLabel.SetData(timeSegs[2]);
        }
    }

    /// <summary>
    /// Stops the countdown and drops the accumulated leaderboard JSON, turns off the menu and
    /// background that setMenu enabled, pops the screen layer pushed on entry and deletes all four
    /// stores. Pending edits are not saved here; the navigation handlers do that before leaving.
    /// </summary>
    protected override void OnLeave()
    {
        // clean leaderboad data
        leaderData = null;

        bUpdateCountDown = false;

        //do cleanup
        GameState.DisableState("menu");
        GameState.DisableState("Background");
        PopScreen(10);

        // unregister
        unregisterDataStore();
    }

    /// <summary>
    /// Runs when a state pushed on top returns. The menu is rebuilt from the current sort
    /// properties so the reward entry matches the leaderboard data.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        // rebind
        ShowRewardMenu();

        // On the options tab the page is reset and reloaded through getGuild, so titles,
        // permissions, disband status and countdown reflect any change made meanwhile.
        if (curPageType == PageType.OPTIONS)
        {
            resetUIState();
            optionsCheckBtn.gameObject.SetActive(true);
            optionsPage.gameObject.SetActive(true);
            base.SendEvent("FTE_Event_Msg", "showGuildOption");
            onOpenOptionPage();
        }
    }

    /// <summary>
    /// Handles replies by request id and returns true when this state consumed one. A status of 1
    /// means success; any other status sends the player to the chrome state. Replies that fail to
    /// parse are logged and still count as handled.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            // While the screen is hidden the reply is left for others by returning false;
            // otherwise it is applied to the open tab.
            case "getGuild":
                if (base.isShow == false) { return false; }
                if (curPageType == PageType.MAIN)
                {
                    GuildVO datatmp = FC.JSON.ParseObject<GuildVO>(data.ToString());
                    if (datatmp == null)
                    {
                        FC.Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }

                    if (datatmp.status == 1)
                    {
                        guildData = datatmp;
                        setMainPageContent(guildData);
                    }
                    else
                    {
                        GameState.GotoState("chrome", null, true);
                    }
                }
                else if (curPageType == PageType.OPTIONS)
                {
                    // On the options tab the same reply is parsed as GuildOptionVO, whose
                    // guildInfo supplies join type, titles, description, status and countdown.
                    optionData = FC.JSON.ParseObject<GuildOptionVO>(data.ToString());
                    if (optionData == null)
                    {
                        FC.Debug.LogWarning("the guildOption data is null.. From GameStateGuildMain..");
                        return true;
                    }

                    if (optionData.status == 1)
                    {
                        setOptionPageContent();
                    }
                    else
                    {
                        GameState.GotoState("chrome", null, true);
                    }
                }
                else if (curPageType == PageType.MEMBER)
                {
                    // Second step of opening the members tab: refreshMemberPage asked for this
                    // after storing the member list, and only now are both pieces present for
                    // setMembersPageContent.
                    GuildVO datatmp = FC.JSON.ParseObject<GuildVO>(data.ToString());
                    if (datatmp == null)
                    {
                        FC.Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }

                    if (datatmp.status == 1)
                    {
                        guildData = datatmp;
                        setMembersPageContent();
                    }
                    else
                    {
                        GameState.GotoState("chrome", null, true);
                    }
                }
                else if (curPageType == PageType.LEADER)
                {
                    // On the leaderboard tab the reply only refreshes guildData, whose rank the
                    // leaderboard page displays.
                    GuildVO datatmp = FC.JSON.ParseObject<GuildVO>(data.ToString());
                    if (datatmp == null)
                    {
                        FC.Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }

                    if (datatmp.status == 1)
                    {
                        guildData = datatmp;
                    }
                    else
                    {
                        GameState.GotoState("chrome", null, true);
                    }
                }
                return true;

            case "getMembers":
                refreshMemberPage(data.ToString());
                return true;

            case "lookupGuild":
                // Stores the lookup reply and then asks for guild info; the table is not drawn
                // here.
                leaderBoardData = FC.JSON.ParseObject<GuildLookupVO>(data.ToString());
                if (leaderBoardData == null)
                {
                    FC.Debug.LogWarning("the GuildLeaderBoard data is null.. From GameStateGuildMain..");
                    return true;
                }

                if (leaderBoardData.status == 1)
                {
                    updateGuildInfo();
                }
                else
                {
                    GameState.GotoState("chrome", null, true);
                }
                return true;
            case "lookupGuild1":
                // Paged leaderboard reply, merged into leaderData by SetLeaderBoardContent without
                // a status check.
                SetLeaderBoardContent(data);
                return true;

            case "leave":
                // Once the server confirms leaving, the guild screen is abandoned for chrome.
                GameState.GotoState("chrome", null, false);
                return true;

            case "GuildService.disband":
                disbandData = FC.JSON.ParseObject<GuildDisbandVO>(data.ToString());
                if (disbandData == null)
                {
                    FC.Debug.LogWarning("the GuildDisband data is null.. From GameStateGuildMain..");
                    return true;
                }
                // Only when the reply shows the player as leader (memberType 1) does the disband
                // panel give way to the undisband panel; otherwise both stay as they were.
                if (disbandData.guildInfo.memberType == 1)
                {
                    op_disbandPanelNode.gameObject.SetActive(false);
                    op_unDisbandPanelNode.gameObject.SetActive(true);
                }

                return true;

            case "GuildService.undisband":
                undisbandData = FC.JSON.ParseObject<GuildUndisbandVO>(data.ToString());
                if (undisbandData == null)
                {
                    FC.Debug.LogWarning("the GuildUnDisband data is null.. From GameStateGuildMain..");
                    return true;
                }

                if (undisbandData.guildInfo.memberType == 1)
                {
                    // Mirror of the disband reply: a leader sees the disband panel again.
                    op_disbandPanelNode.gameObject.SetActive(true);
                    op_unDisbandPanelNode.gameObject.SetActive(false);
                }
                return true;

            case "getOtherInfo":
                PlayerInfo otherPlayerInfo = FC.JSON.ParseObject<PlayerInfo>(data.ToString());
                if (otherPlayerInfo == null)
                {
                    FC.Debug.LogWarning("the Other player's data is null.. From GameStateGuildMain..");
                    return true;
                }

                // Flags the profile as another player's before pushing the player info state.
                otherPlayerInfo.isOtherPlayer = true;
                GameState.PushState("playerInfo", otherPlayerInfo);
                return true;
            case "getGuildShopItems":
                AllGuildShopItems allItems = (FC.JSON.ParseObject<AllGuildShopItems>(data.ToString()));
                if(allItems == null) {
                    FC.Debug.LogWarning("the GuildShopItems data is null.. From GameStateGuildMain..");
                    return true;
                }
                GameState.PushState("GuildShop", allItems);
                return true;

            // An empty id is reported as not handled, like any unknown id.
            case "":
                return false;

            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Stores the member list and asks for guild info; the list is drawn when that getGuild reply
    /// arrives while curPageType is MEMBER. A non-success status pops this state instead of going
    /// to chrome.
    /// </summary>
    private void refreshMemberPage(string memberDataStr)
    {
        membersData = JSON.ParseObject<GuildMembersVO>(memberDataStr);
        if (membersData == null)
        {
            FC.Debug.LogWarning("the GuildMembers data is null.. From GameStateGuildMain..");
            return;
        }

        if (membersData.status == 1)
        {
            updateGuildInfo();
        }
        else
        {
            base.PopState();
        }
    }

    /// <summary>
    /// Disables and re-activates the menu state with a fresh item list on each call, so items from
    /// a previous tab do not linger. The reward item is added only when showReward is true and the
    /// leaderboard tab is open; summon boss, shop and back are always present, and the common
    /// background is activated along with the menu.
    /// </summary>
    private void setMenu(bool showReward=false)
    {
        GameState.DisableState("menu");

        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.bShowBuyGems = true;
        if (curPageType == PageType.LEADER && showReward)
        {
            menuData.AddMenuItem("reward", "sidebar.arena.rewards", null, ShowReward);
        }
        menuData.AddMenuItem("summonboss", "sidebar.common.summonboss", null, GotoSummonBoss);
        menuData.AddMenuItem("shop", "guild.guildshop.title", null, GotoGuildShop);
        menuData.AddMenuItem("back", "sidebar.common.back", null, GotoChrome);
        GameState.ActiveState ("menu", menuData, true);

        GameState.ActiveState("Background", "Art/Common/background/common_bg", true);
    }

    #region DATASTORE
    /// <summary>
    /// Creates the event and member stores; InitGuildLeaderData creates the two leaderboard stores
    /// and reads the leaderboard limits.
    /// </summary>
    private void registerDataStore()
    {
        base.CreateDataStoreClass<GuildEventItemList>(DataStore_GuildEvents);
        base.CreateDataStoreClass<GuildMemberItemList>(DataStore_GuildMembers);

        InitGuildLeaderData();
    }

    /// <summary>
    /// Deletes every store created on entry, the two leaderboard ones included.
    /// </summary>
    private void unregisterDataStore()
    {
        base.DeleteDataStore(GameStateGuildMain.DataStore_GuildEvents);
        base.DeleteDataStore(GameStateGuildMain.DataStore_GuildMembers);
        base.DeleteDataStore(DataStore_GuildLeaderBoard);
        base.DeleteDataStore(DataStore_GuildLeaderSortKey);
    }
    #endregion

    #region INTERACTIVE

    /// <summary>
    /// Sends getGuild when that request is defined; the reply is applied to whichever tab is open.
    /// </summary>
    private void updateGuildInfo()
    {
        Request req = GameState.GetRequest("getGuild");
        if(req != null)
        {
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Looks up every node this state uses by name and wires the click handlers. Leaderboard
    /// widgets are set up in InitLeaderBoardUI, which links lists to stores, so registerDataStore
    /// has to run first.
    /// </summary>
    private void initUIElement(UIScreen root)
    {
        // nav buttons
        mainCheckBtn = root.GetUINode("MainCheckBtn");
        membersCheckBtn = root.GetUINode("MembersCheckBtn");
        leaderCheckBtn = root.GetUINode("LeaderCheckBtn");
        optionsCheckBtn = root.GetUINode("OptionsCheckBtn");

        // pages
        mainPage = root.GetUINode("MainPage");
        membersPage = root.GetUINode("MembersPage");
        leaderPage = root.GetUINode("LeaderPage");
        optionsPage = root.GetUINode("OptionsPage");

        // common title guild name
        titleGuildName = root.GetUINode("Title_GuildName") as UILabel;

        // main page
        eventList = (root.GetUINode("EventList") as UIScrollGrid);
        eventPanel = (root.GetUINode("EventPanel") as UIPanel);
        mightValue = (root.GetUINode("MightValue") as UILabel);
        membersValue = (root.GetUINode("MemberValue") as UILabel);
        giftLvValue = (root.GetUINode("GiftLvValue") as UILabel);
        announceValue = ( root.GetUINode("AnnounceLabel") as UILabel );
        // The announcement label carries the UIInput that onClickEditAnnoBtn focuses.
        announceInput = announceValue.GetComponent<UIInput>();

        levelBar = (root.GetUINode("levelExpBar") as UIProgressBar);
        levelValue = (root.GetUINode("GuildLevelValue") as UILabel);
        mightStateValue = (root.GetUINode("MightStateValue") as UILabel);

        //// new added - for guild crest
        refCrestPreview = (root.GetUINode("mp_crestPreview") as UIReference);
        mp_titleValue = (root.GetUINode("mp_TitleValue") as UILabel);
        mp_myMedallion = (root.GetUINode("mp_ExploitValue") as UILabel);
        mp_goldValue = (root.GetUINode("mp_GoldValue") as UILabel);

        mp_editCrestPanel = root.GetUINode("mp_editCrestPanel");
        mp_editAnncePanel = root.GetUINode("mp_editAnncePanel");

        // members page
        mem_officerValue = (root.GetUINode("Mem_OfficerValue") as UILabel);
        mem_eliteValue = (root.GetUINode("Mem_EliteValue") as UILabel);
        mem_membersValue = (root.GetUINode("Mem_MemberValue") as UILabel);

        memberPanel = (root.GetUINode("ContentPanal_Member") as UIPanel);
        // The member grid's count is set to zero right after lookup so it starts empty until the
        // first reply.
        memberList = (root.GetUINode("GuildMemberList") as UIGrid);
        //Reset Memeber List data
        memberList.count = 0;

        mem_actionBar = root.GetUINode("member_ActionBar");
        // Six action slots: actionBar_itemN is the slot shown or hidden, mem_actionN its icon and
        // actionN_btn the node whose click handler is swapped for each selected member.
        mem_action0 = (root.GetUINode("mem_action0") as UISpriteAtlas);
        mem_action1 = (root.GetUINode("mem_action1") as UISpriteAtlas);
        mem_action2 = (root.GetUINode("mem_action2") as UISpriteAtlas);
        mem_action3 = (root.GetUINode("mem_action3") as UISpriteAtlas);
        mem_action4 = (root.GetUINode("mem_action4") as UISpriteAtlas);
        mem_action5 = (root.GetUINode("mem_action5") as UISpriteAtlas);

        actionBar_item0 = root.GetUINode("actionBar_item0");
        actionBar_item1 = root.GetUINode("actionBar_item1");
        actionBar_item2 = root.GetUINode("actionBar_item2");
        actionBar_item3 = root.GetUINode("actionBar_item3");
        actionBar_item4 = root.GetUINode("actionBar_item4");
        actionBar_item5 = root.GetUINode("actionBar_item5");

        action0_btn = root.GetUINode("action0_Btn");
        action1_btn = root.GetUINode("action1_Btn");
        action2_btn = root.GetUINode("action2_Btn");
        action3_btn = root.GetUINode("action3_Btn");
        action4_btn = root.GetUINode("action4_Btn");
        action5_btn = root.GetUINode("action5_Btn");

        mem_invitePanel = root.GetUINode("mmp_invitePanel");

        // leader page
        LeaderBoardList = (root.GetUINode("LeaderBoardItemList") as UIScrollList);
        //Reset leaderBoard List data
        LeaderBoardList.count = 0;
        LeaderPage_RankValue = (root.GetUINode("LeaderPage_RankValue") as UILabel);

        // Comes after LeaderBoardList is found because InitLeaderBoardUI links that list to the
        // leaderboard store.
        InitLeaderBoardUI(root);

        // option page
        checkBox_Any = (root.GetUINode("op_checkBox_any") as UICheckBox);
        checkBox_Approval= (root.GetUINode("op_checkBox_approval") as UICheckBox);
        checkBox_Invite = (root.GetUINode("op_checkBox_invite") as UICheckBox);

        op_leader_bg = root.GetUINode("op_leader_bg");
        op_office_bg= root.GetUINode("op_officer_bg");
        op_elite_bg = root.GetUINode("op_elite_bg");
        op_mem_bg = root.GetUINode("op_mem_bg");

        op_leaderValue = (root.GetUINode("Op_LeaderValue") as UILabel);
        op_officerValue = (root.GetUINode("Op_OfficerValue") as UILabel);
        op_eliteValue = (root.GetUINode("Op_EliteValue") as UILabel);
        op_memberValue= (root.GetUINode("Op_MemValue") as UILabel);

        op_descValue = (root.GetUINode("op_DescValue") as UILabel);

        // op_leaveGuildBtn serves as either the leave or the disband button; setOptionPageContent
        // chooses its label and handler by permission.
        op_GuildOptionBtnLabel = (root.GetUINode("GuildOptionBtnLabel") as UILabel);
        op_leaveGuildBtn = root.GetUINode("op_DisbandBtn");

        op_disbandPanelNode = root.GetUINode("DisbandPanel");
        op_unDisbandPanelNode = root.GetUINode("UnDisbandPanel");
        op_unDisbandGuildBtn = root.GetUINode("op_UnDisbandBtn");
        op_unDisbandGuildBtnLabel = (root.GetUINode("UnGuildOptionBtnLabel") as UILabel);

        // Countdown panel and labels updated by SetDownCounting while a disband timer runs.
        op_countDownPanel = root.GetUINode("TimePanel");
        op_hourLabel = (root.GetUINode("HourValue") as UILabel);
        op_minuteLabel = (root.GetUINode("MinuteValue") as UILabel);
        op_secondLabel = (root.GetUINode("SecondValue") as UILabel);

        // register all the callbacks

        UINode mainBtn = root.GetUINode("MainBtn");
        // Tab buttons; each handler switches only when a different tab is open.
        UIEventListener.Get(mainBtn.gameObject).onClick = onClickMainBtn;

        UINode membersBtn = root.GetUINode("MembersBtn");
        UIEventListener.Get(membersBtn.gameObject).onClick = onClickMemberBtn;

        UINode leaderBtn = root.GetUINode("LeaderBtn");
        UIEventListener.Get(leaderBtn.gameObject).onClick = OnClickLeaderBoardBtn;

        UINode optionsBtn = root.GetUINode("OptionsBtn");
        UIEventListener.Get(optionsBtn.gameObject).onClick = onClickOptionsBtn;

        UINode gotoChromeBtn = root.GetUINode("GoChrome");
        UIEventListener.Get(gotoChromeBtn.gameObject).onClick = onClickGotoChromeBtn;

        // main page announcement edit
        mp_editAnnoBtn = root.GetUINode("editAnnoBtn");
        // Editing the announcement only focuses the input; the text is sent when the player leaves
        // the main tab.
        UIEventListener.Get(mp_editAnnoBtn.gameObject).onClick = onClickEditAnnoBtn;
        // main page add gold
        mp_addGoldBtn = root.GetUINode("mp_AddGold");
        UIEventListener.Get(mp_addGoldBtn.gameObject).onClick = OnClickAddGold;
        // main page edit crest
        UINode mp_editCrestBtn = root.GetUINode("mp_editCrestBtn");
        UIEventListener.Get(mp_editCrestBtn.gameObject).onClick = onClickEditCrestBtn;

        mem_inviteBtn = root.GetUINode("mmp_inviteBtn");
        UIEventListener.Get(mem_inviteBtn.gameObject).onClick = onClickInviteBtn;

        // tip icon
        UINode tipIcon_leader = root.GetUINode("op_leader_tip");
        UIEventListener.Get(tipIcon_leader.gameObject).onClick = onClickLeaderTip;
        UINode tipIcon_officer = root.GetUINode("op_officer_tip");
        UIEventListener.Get(tipIcon_officer.gameObject).onClick = onClickOfficerTip;
        UINode tipIcon_elite = root.GetUINode("op_elite_tip");
        UIEventListener.Get(tipIcon_elite.gameObject).onClick = onClickEliteTip;
        UINode tipIcon_member = root.GetUINode("op_member_tip");
        UIEventListener.Get(tipIcon_member.gameObject).onClick = onClickMemberTip;
    }

    // reset pages to hide all.
    private void resetUIState()
    {
        // Hides every tab and its highlight button; callers then show the one they want. It also
        // drops leaderData, so the leaderboard restarts from offset 0 the next time it is fetched.
        mainCheckBtn.gameObject.SetActive(false);
        membersCheckBtn.gameObject.SetActive(false);
        leaderCheckBtn.gameObject.SetActive(false);
        optionsCheckBtn.gameObject.SetActive(false);

        mainPage.gameObject.SetActive(false);
        membersPage.gameObject.SetActive(false);
        leaderPage.gameObject.SetActive(false);
        optionsPage.gameObject.SetActive(false);

        leaderData = null;
    }

    /// <summary>
    /// Menu back item: sends pending option or announcement edits for the open tab, then goes to
    /// chrome.
    /// </summary>
    private void GotoChrome(GameStateMenu.MenuDataItem item)
    {
        if (curPageType == PageType.OPTIONS)
        {
            saveOptionsSetting();
        }
        if (curPageType == PageType.MAIN)
        {
            saveAnnucement();
        }
        GameState.GotoState("chrome", null, true);
    }

    /// <summary>
    /// Same steps as GotoChrome, for the on-screen back button.
    /// </summary>
    private void onClickGotoChromeBtn(GameObject obj)
    {
        if (curPageType == PageType.OPTIONS)
        {
            saveOptionsSetting();
        }
        if (curPageType == PageType.MAIN)
        {
            saveAnnucement();
        }
        GameState.GotoState("chrome", null, true);
    }

    /// <summary>
    /// Switches only when another tab is open. The previous tab is remembered before resetUIState;
    /// its options are saved after the switch, which works because saveOptionsSetting reads the
    /// option labels, and they keep their text while hidden.
    /// </summary>
    private void onClickMainBtn(GameObject obj)
    {
        if (curPageType != PageType.MAIN)
        {
            bool bOptionPage = false;
            if (curPageType == PageType.OPTIONS)
            {
                bOptionPage = true;
            }

            resetUIState();
            curPageType = PageType.MAIN;
            mainCheckBtn.gameObject.SetActive(true);
            mainPage.gameObject.SetActive(true);

            // Refetches guild info; the reply redraws the main tab.
            onOpenMainPage();

            // remove reward on main page
            setMenu();

            if(bOptionPage) {
                saveOptionsSetting();
            }
        }
    }

    /// <summary>
    /// Same switching pattern as onClickMainBtn; both option edits and the announcement may need
    /// saving, depending on which tab was open.
    /// </summary>
    private void onClickMemberBtn(GameObject obj)
    {
        if (curPageType != PageType.MEMBER)
        {
            bool bOptionPage = false;
            if (curPageType == PageType.OPTIONS)
            {
                bOptionPage = true;
            }

            bool bMainPage = false;
            if (curPageType == PageType.MAIN)
            {
                bMainPage = true;
            }

            resetUIState();
            curPageType = PageType.MEMBER;
            membersCheckBtn.gameObject.SetActive(true);
            membersPage.gameObject.SetActive(true);

            base.SendEvent("FTE_Event_Msg", "showGuildMember");

            // Starts the getMembers then getGuild chain that fills the member list.
            onOpenMembersPage();

            // remove reward on members page
            setMenu();

            if (bOptionPage)
            {
                saveOptionsSetting();
            }
            if (bMainPage)
            {
                saveAnnucement();
            }
        }
    }

    /// <summary>
    /// No option save is needed here because the tab being left cannot be the options tab.
    /// </summary>
    private void onClickOptionsBtn(GameObject obj)
    {
        if (curPageType != PageType.OPTIONS)
        {
            bool bMainPage = false;
            if (curPageType == PageType.MAIN)
            {
                bMainPage = true;
            }

            resetUIState();
            curPageType = PageType.OPTIONS;
            optionsCheckBtn.gameObject.SetActive(true);
            optionsPage.gameObject.SetActive(true);

            base.SendEvent("FTE_Event_Msg", "showGuildOption");
            // The getGuild reply fills this tab through setOptionPageContent.
            onOpenOptionPage();

            // remove reward on options page
            setMenu();

            if (bMainPage)
            {
                saveAnnucement();
            }
        }
    }

    /// <summary>
    /// Opens the invite state on top; this state resumes through OnContinued.
    /// </summary>
    private void onClickInviteBtn(GameObject obj)
    {
        GameState.PushState("GuildInvite", null);
    }

    /// <summary>
    /// Gives the announcement input focus.
    /// </summary>
    private void onClickEditAnnoBtn(GameObject obj)
    {
        // set selection to the UI input
        UICamera.selectedObject = announceInput.gameObject;
    }

    /// <summary>
    /// Main tab refresh; the getGuild reply is routed to setMainPageContent because curPageType is
    /// MAIN.
    /// </summary>
    private void onOpenMainPage()
    {
        Request req = GameState.GetRequest("getGuild");
        if (req != null)
        {
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Asks for the first page of eight members of the current guild; guildData must already hold
    /// guildInfo for the id.
    /// </summary>
    private void onOpenMembersPage()
    {
        Request req = GameState.GetRequest("getMembers");
        if (req != null)
        {
            req.AddData("guildId", guildData.guildInfo.id.ToString());

            req.AddData("page", "0");
            req.AddData("count", "8");
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Builds a "lookupGuild" request for page 0 with an empty name prefix and
    /// GameStateGuildGate.LOOKUP_COUNT guilds.
    /// </summary>
    private void onOpenLeaderBoardPage()
    {
        Request req = GameState.GetRequest("lookupGuild");
        if (req != null)
        {
            req.AddData("prefix", "");
            req.AddData("page", 0);
            req.AddData("count", GameStateGuildGate.LOOKUP_COUNT);
            // by rank
            req.AddData("searchType", 1);
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Options come from the same getGuild request as the main tab; OnNetEvent tells them apart by
    /// curPageType.
    /// </summary>
    private void onOpenOptionPage()
    {
        Request req = GameState.GetRequest("getGuild");
        if (req != null)
        {
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Maps memberType 1 to 4 (leader, officer, elite, member) to the guild's custom title for that
    /// rank, or to the localized default when the title is empty; other values and a null guildInfo
    /// give an empty string. For example, memberType 2 with an empty officerAlias yields the text
    /// of guild.title.officer.
    /// </summary>
    private string getTitleStr(GuildInfo guildInfo)
    {
        if (guildInfo == null)
        {
            return string.Empty;
        }

        if (guildInfo.memberType == 1)
        {
            string title = (guildInfo.leaderAlias.Length > 0 ? guildInfo.leaderAlias : StringUtil.GetString("guild.title.leader"));
            return title;
        }
        else if (guildInfo.memberType == 2)
        {
            string title = (guildInfo.officerAlias.Length > 0 ? guildInfo.officerAlias : StringUtil.GetString("guild.title.officer"));
            return title;
        }
        else if (guildInfo.memberType == 3)
        {
            string title = (guildInfo.eliteAlias.Length > 0 ? guildInfo.eliteAlias : StringUtil.GetString("guild.title.elite"));
            return title;
        }
        else if (guildInfo.memberType == 4)
        {
            string title = (guildInfo.memberAlias.Length > 0 ? guildInfo.memberAlias : StringUtil.GetString("guild.title.member"));
            return title;
        }

        return string.Empty;
    }

    /// <summary>
    /// Fills the main tab from a GuildVO: header values, the player's title, the announcement, the
    /// event feed, the crest preview and the permission-gated edit controls. A null data or
    /// guildInfo leaves the tab untouched.
    /// </summary>
    private void setMainPageContent(GuildVO data)
    {
        if (data == null || data.guildInfo == null)
        {
            return;
        }

        titleGuildName.SetData(data.guildInfo.name);

        mightValue.SetData(data.guildInfo.mights.ToString());
        // Shown as current over maximum, for example 12/30.
        membersValue.SetData(data.guildInfo.members.ToString() + "/" + data.guildInfo.maxMember.ToString());
        giftLvValue.SetData(data.guildInfo.level.ToString());

        mp_goldValue.SetData(data.guildInfo.guildGold.ToString());
        // The medallion count is the player's own, read from PlayerInfoUtil rather than from the
        // reply.
        string myMedallion = PlayerInfoUtil.guildMedallion.ToString();
        mp_myMedallion.SetData(myMedallion);
        string title = getTitleStr(data.guildInfo);
        mp_titleValue.SetData(title);

        // A null or empty announcement shows a localized placeholder instead.
        if (data.guildInfo.announcement != null && data.guildInfo.announcement.Length > 0)
        {
            announceValue.SetData(data.guildInfo.announcement);
        }
        else
        {
            string text = StringUtil.GetString("guild.main.announcement");
            announceValue.SetData(text);
        }
        // Caches whatever the label now shows, placeholder included, so saveAnnucement sends only
        // when the player has changed it.
        annouceCache = announceValue.text;

        // Permission helpers return 1 for allowed; the edit panel is shown and the button made
        // clickable together.
        bool bCanEdit = (GuildPermissionUtil.GetEditAnnouncement(data.guildInfo.memberType) == 1);
        mp_editAnncePanel.gameObject.SetActive(bCanEdit);
        mp_editAnnoBtn.click = bCanEdit;
        

        // set main content data
        GuildEventItemList eventItemList = new GuildEventItemList();

        // Events arrive in groups; both the groups and the events inside each are walked from last
        // to first, so groups [[a1, a2], [b1]] produce the feed b1, a2, a1.
        if (data.guildInfo.guildEvents != null)
        {
            int eventTypeCount = data.guildInfo.guildEvents.Length;
            if (eventTypeCount > 0)
            {
                // combine all the events
                for (int i = eventTypeCount - 1; i >= 0; i--)
                {
                    GuildEvents guildEvents = data.guildInfo.guildEvents[i];
                    if (guildEvents != null)
                    {
                        int eventCount = guildEvents.events.Length;
                        if (eventCount > 0)
                        {
                            for (int j = eventCount - 1; j >= 0; j--)
                            {
                                GuildEvent tmpEvent = guildEvents.events[j];
                                if (tmpEvent != null)
                                {
                                    // Announcements are left out of the feed.
                                    if (tmpEvent.type == GuildEventType.GUILD_EDIT_ANNOUNCE) { continue; }
                                    eventItemList.list.Add(tmpEvent);
                                }
                            }
                        }
                    }
                }
            }
        }

        // binding to grid
        DataStore ds = GameState.GetDataStore(DataStore_GuildEvents);
        // The list is stored first, then the event grid is linked to the store's "list" key with
        // GuildEventItemDataLink rows.
        ds.SetValue("list", eventItemList.list);

        UICustomListLink list = UICustomListLink.Link<GuildEventItemDataLink>(eventList, DataStore_GuildEvents, "list");

        // ------------------crest setting
        curCrestSetting.crestShapeID = data.guildInfo.crestShapeId;
        // Copies the five crest ids from the reply into curCrestSetting and redraws the preview
        // prefab loaded on entry.
        curCrestSetting.crestStyleID = data.guildInfo.crestStyleId;
        curCrestSetting.crestEmblemID = data.guildInfo.crestEmblem;
        curCrestSetting.crestBaseColorID = data.guildInfo.crestBaseColor;
        curCrestSetting.crestPrimaryColorID = data.guildInfo.crestPrimaryColor;

        GuildCrestUtil.UpdateCrestPreview(mp_crestPreview, curCrestSetting);

        // Crest editing and guild gold purchase each follow their own permission for the player's
        // rank.
        bool bCanEditCrestPreview = (GuildPermissionUtil.GetEditCrest(data.guildInfo.memberType) == 1);
        mp_editCrestPanel.gameObject.SetActive(bCanEditCrestPreview);

        bool bCanBuyGuildGold = (GuildPermissionUtil.GetBuyGuildGold(data.guildInfo.memberType) == 1);
        mp_addGoldBtn.click = bCanBuyGuildGold;
    }

    /// <summary>
    /// Draws the members tab once both the member list and guild info are present. The count label
    /// is updated, any previous selection and the action bar are cleared, and each row receives the
    /// guild's four custom titles with its member. Row clicks go to OnGuildMemberSelected; the
    /// invite button and panel follow the invite permission.
    /// </summary>
    private void setMembersPageContent()
    {
        if (membersData == null || 
            guildData == null ||
            guildData.guildInfo == null)
        {
            return;
        }

        mem_membersValue.SetData(guildData.guildInfo.members.ToString() + "/" + guildData.guildInfo.maxMember.ToString());

        // Rows are about to be rebound, so the old highlight and action bar would otherwise refer
        // to a stale selection.
        resetMemberSelection();

        // parse all memebers
        GuildMemberItemList memberItemList = new GuildMemberItemList();
        foreach (GuildMemberVO member in membersData.allMembers)
        {
            GuildMemberItemData oneMemberItem = new GuildMemberItemData();
            oneMemberItem.member = member;
            // Every row gets all four titles so it can pick the one matching that member's rank.
            oneMemberItem.leaderAlias = guildData.guildInfo.leaderAlias;
            oneMemberItem.memberAlias = guildData.guildInfo.memberAlias;
            oneMemberItem.officerAlias = guildData.guildInfo.officerAlias;
            oneMemberItem.eliteAlias = guildData.guildInfo.eliteAlias;

            memberItemList.list.Add(oneMemberItem);
        }

        // bindings
        DataStore ds = GameState.GetDataStore(DataStore_GuildMembers);
        ds.SetValue("list", memberItemList.list);

        UICustomListLink list = UICustomListLink.Link<GuildMemberItemDataLink>(memberList, DataStore_GuildMembers, "list");
        // The row action passes id, member type and name, which become the selection.
        list.actions.On<int, int, string>("ClickGuildMember", OnGuildMemberSelected);

        bool bCanInvite = (1 == GuildPermissionUtil.GetInvite(guildData.guildInfo.memberType));
        mem_inviteBtn.click = bCanInvite;

        mem_invitePanel.gameObject.SetActive(bCanInvite);
    }

    /// <summary>
    /// Merges one "lookupGuild" page into leaderItemList and rebinds it. A nextPage of 1 marks the
    /// reply as the first page, so the cache and list widget are cleared. Otherwise the last cached
    /// row, the show-more row, is removed before the new guilds are appended, and a new show-more
    /// row is added only when the page was full. With a page size of P, a full first page gives P +
    /// 1 rows and a following page of 5 gives P + 5 rows with no show-more row.
    /// </summary>
    private void setLeaderBoardPageContent()
    {
        if (leaderBoardData == null ||
            guildData == null ||
            guildData.guildInfo == null)
        {
            return;
        }

        // update the rank of self guild
        LeaderPage_RankValue.SetData(guildData.guildInfo.rank.ToString());

        // Reset List if needed.
        if (leaderBoardData.nextPage == 1)
        {
            // Clears both the row cache and the widget's count so no rows from a previous pass
            // remain.
            leaderItemList.list.Clear();
            LeaderBoardList.count = 0;
        }

        // Delete last one, which is the [show more] node.
        int cacheCount = leaderItemList.list.Count;
        // Removes the last row whatever it is, relying on it being the show-more row added for a
        // full page.
        if (cacheCount > 0)
        {
            leaderItemList.list.RemoveAt(cacheCount - 1);
        }

        foreach (GuildItem item in leaderBoardData.guilds)
        {
            GuildItemData itemData = new GuildItemData();
            itemData.item = item;

            leaderItemList.list.Add(itemData);
        }

        // Only a full page suggests more results exist, so only then is a show-more row appended.
        if (leaderBoardData.guilds.Length == GameStateGuildGate.LOOKUP_COUNT)
        {
            GuildItemData itemData = new GuildItemData();
            itemData.showMore = true;

            leaderItemList.list.Add(itemData);
        }

        // bindings
        DataStore ds = GameState.GetDataStore(DataStore_GuildLeaderBoard);
        ds.SetValue("list", leaderItemList.list);

        UICustomListLink list = UICustomListLink.Link<GuildLeaderBoardItemDataLink>(LeaderBoardList, DataStore_GuildLeaderBoard, "list");
        // Row clicks request that guild's details; the show-more row requests the next lookup
        // page.
        list.actions.On<string>("LBClickNormalPal", OnClickLeaderBNornalItem);
        list.actions.On("LBClickShowMore", OnClickLeaderBShowMore);
    }

    /// <summary>
    /// Fills the options tab from optionData and sets what the player may change. Join type and the
    /// four titles are shown, with a localized default for any empty title, and the description is
    /// shown and cached. Permissions decide whether description, titles and join type are clickable
    /// and whether the bottom button disbands or leaves. The shown values then become both
    /// preSetting and curSetting, so a later save sends only changes made afterwards.
    /// </summary>
    private void setOptionPageContent()
    {
        if (optionData == null)
        {
            return;
        }

        // An unknown joinType leaves the checkboxes as they were.
        setJoinTypeContent(optionData.guildInfo.joinType);

        // title stuff
        string title = (optionData.guildInfo.leaderAlias.Length > 0 ? optionData.guildInfo.leaderAlias : StringUtil.GetString("guild.title.leader"));
        op_leaderValue.SetData(title);

        title = (optionData.guildInfo.officerAlias.Length > 0 ? optionData.guildInfo.officerAlias : StringUtil.GetString("guild.title.officer"));
        op_officerValue.SetData(title);

        // The elite title is turned from null into an empty string before its length is read; the
        // other three are used as they are.
        if (optionData.guildInfo.eliteAlias == null)
        {
            optionData.guildInfo.eliteAlias = string.Empty;
        }
        title = (optionData.guildInfo.eliteAlias.Length > 0 ? optionData.guildInfo.eliteAlias : StringUtil.GetString("guild.title.elite"));
        op_eliteValue.SetData(title);

        title = (optionData.guildInfo.memberAlias.Length > 0 ? optionData.guildInfo.memberAlias : StringUtil.GetString("guild.title.member"));
        op_memberValue.SetData(title);

        // description
        op_descValue.SetData(optionData.guildInfo.desc);
        op_descCache = optionData.guildInfo.desc;

        UIButton disbandGuildButton = op_leaveGuildBtn as UIButton;
        // The disband button starts with its disabled sprite; only the running-countdown case
        // below changes it.
        disbandGuildButton.sprite = disbandGuildButton.disabledSprite;

        bool bCanEditDesc = (1 == GuildPermissionUtil.GetEditDesc(optionData.guildInfo.memberType));
        op_descValue.click = bCanEditDesc;
        if (bCanEditDesc)
        {
            // Editable descriptions get a light colour given as 0 to 255 components scaled to 0 to
            // 1; read-only ones are grey.
            Color textColor = new Color(254/255.0f, 241/255.0f, 212/255.0f, 1.0f);
            op_descValue.color = textColor;
        }
        else
        {
            op_descValue.color = Color.grey;
        }

        // specialized permission
        bool bCanEditTitle = (1 == GuildPermissionUtil.GetEditAlias(optionData.guildInfo.memberType));
        // Title backgrounds are the click targets for editing titles, so all four follow the same
        // permission.
        op_leader_bg.click = bCanEditTitle;
        op_office_bg.click = bCanEditTitle;
        op_elite_bg.click = bCanEditTitle;
        op_mem_bg.click = bCanEditTitle;

        bool bCanEditJoinOption = (1 == GuildPermissionUtil.GetEditJoinType(optionData.guildInfo.memberType));
        checkBox_Any.click = bCanEditJoinOption;
        checkBox_Approval.click = bCanEditJoinOption;
        checkBox_Invite.click = bCanEditJoinOption;


        // disband or not

        bool bCanDisband = (1 == GuildPermissionUtil.GetDisband(optionData.guildInfo.memberType));
        // Players who may disband get the disband and undisband controls; everyone else gets a
        // leave button and no countdown.
        if (bCanDisband)
        {
            op_leaveGuildBtn.click = true;

            op_GuildOptionBtnLabel.SetData(StringUtil.GetString("guild.options.disband"));
            op_unDisbandGuildBtnLabel.SetData(StringUtil.GetString("guild.options.unDisband"));

            // guildStatus 1 is a normal guild; any other value shows the undisband panel.
            if (optionData.guildInfo.guildStatus == 1)
            {
                //normal status
                op_disbandPanelNode.gameObject.SetActive(true);
                op_unDisbandPanelNode.gameObject.SetActive(false);
            }
            else
            {
                // is in disband status
                op_disbandPanelNode.gameObject.SetActive(false);
                op_unDisbandPanelNode.gameObject.SetActive(true);
            }

            UIEventListener.Get(op_unDisbandGuildBtn.gameObject).onClick = onClickUnDisbandGuildBtn;
            UIEventListener.Get(op_leaveGuildBtn.gameObject).onClick = onClickDisbandGuildBtn;

            // A leftTimeSec of zero means no timer; otherwise the countdown is shown and OnUpdate
            // starts ticking. While the guild is still normal and time remains, the disband button
            // is made unclickable and shows its pressed sprite.
            if (optionData.guildInfo.leftTimeSec == 0)
            {
                op_countDownPanel.gameObject.SetActive(false);
                bUpdateCountDown = false;
            }
            else
            {
                op_countDownPanel.gameObject.SetActive(true);
                bUpdateCountDown = true;
                if (optionData.guildInfo.guildStatus == 1)
                {
                    op_leaveGuildBtn.click = false;
                    disbandGuildButton.sprite = disbandGuildButton.pressedSprite;
                }
            }

            // The countdown restarts from the server's value each time the options load,
            // discarding any carried fraction.
            _deltaTime = 0;
            _remainTime = optionData.guildInfo.leftTimeSec;

        }
        else
        {
            op_leaveGuildBtn.click = true;
            op_disbandPanelNode.gameObject.SetActive(true);
            op_unDisbandPanelNode.gameObject.SetActive(false);
            op_GuildOptionBtnLabel.SetData(StringUtil.GetString("guild.options.leave"));

            // The same button node gets the leave handler here and the disband handler in the
            // other branch.
            UIEventListener.Get(op_leaveGuildBtn.gameObject).onClick = onClickLeaveGuildBtn;

            op_countDownPanel.gameObject.SetActive(false);
            bUpdateCountDown = false;
        }

        // set preSetting - all data is valid data now
        preSetting.joinType = (int)curJoinType;
        // Taken from label text, so localized default titles count as the saved state and saving
        // untouched defaults sends nothing.
        preSetting.leaderAlias = op_leaderValue.text;
        preSetting.officerAlias = op_officerValue.text;
        preSetting.eliteAlias = op_eliteValue.text;
        preSetting.memberAlias = op_memberValue.text;

        // curSetting starts equal to preSetting, so a save without edits finds them equal.
        curSetting.joinType = preSetting.joinType;
        curSetting.leaderAlias = preSetting.leaderAlias;
        curSetting.officerAlias = preSetting.officerAlias;
        curSetting.eliteAlias = preSetting.eliteAlias;
        curSetting.memberAlias = preSetting.memberAlias;
    }
    #endregion

    #region member page
    // member selected action
    private void resetMemberSelection()
    {
        // Clears the selection id, removes every row highlight and hides the action bar; used
        // after a redraw and after actions that leave the list.
        selectedPlayerUid = 0;
        // hide selection of all childrens
        GuildMemberItemDataLink[] memberLinks = memberList.GetComponentsInChildren<GuildMemberItemDataLink>();
        foreach (GuildMemberItemDataLink link in memberLinks)
        {
            link.EnableSelectedMask(false);
        }

        // hide actionbar
        mem_actionBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Row click callback: stores the member for the action handlers, highlights only the row whose
    /// member_uid matches, and fills the action bar for that member's rank.
    /// </summary>
    public void OnGuildMemberSelected(int id, int memType, string memName)
    {
        selectedPlayerUid = id;
        selectedPlayerName = memName;
        selectedPlayerMemType = memType;

        // set mask for selected color
        GuildMemberItemDataLink[] memberLinks = memberList.GetComponentsInChildren<GuildMemberItemDataLink>();
        foreach (GuildMemberItemDataLink link in memberLinks)
        {
            // Each row's mask is set on or off in one pass, so the previous highlight is removed
            // at the same time.
            link.EnableSelectedMask(link.member_uid == id);
        }

        // show actions for this player
        setActionBar(id, memType);
    }

    /// <summary>
    /// Chooses actions by the viewer's rank (1 leader, 2 officer, 3 elite, 4 member) and the
    /// selected member's rank; selecting oneself hides the bar. resetMemActionsUI first shows all
    /// six slots, then each role method fills icons and handlers from slot 0 and hides the slots it
    /// does not use.
    /// </summary>
    private void setActionBar(int checkID, int checkMemType)
    {
        if (guildData == null || guildData.guildInfo == null)
        {
            return;
        }

        // No ActionBar for myself
        if (PlayerInfoUtil.uid == checkID)
        {
            // hide actionbar
            mem_actionBar.gameObject.SetActive(false);
            return;
        }

        // reset status
        resetMemActionsUI();

        // active action depends on my memType
        int selfMemType = guildData.guildInfo.memberType;
        // An unknown rank of the viewer leaves all six slots visible as reset, with their previous
        // icons and handlers.
        if (selfMemType == 1)
        {
            // leader view
            setLeaderAction(checkMemType);
        }
        else if (selfMemType == 2)
        {
            // officer view
            setOfficerAction(checkMemType);
        }
        else if (selfMemType == 3)
        {
            // elite
            setEliteAction(checkMemType);
        }
        else if (selfMemType == 4)
        {
            setMemberAction(checkMemType);
        }
    }

    /// <summary>
    /// Shows the bar and all six slots so the role methods only need to hide the unused trailing
    /// ones.
    /// </summary>
    private void resetMemActionsUI()
    {
        mem_actionBar.gameObject.SetActive(true);

        // show all the nodes first
        actionBar_item0.gameObject.SetActive(true);
        actionBar_item1.gameObject.SetActive(true);
        actionBar_item2.gameObject.SetActive(true);
        actionBar_item3.gameObject.SetActive(true);
        actionBar_item4.gameObject.SetActive(true);
        actionBar_item5.gameObject.SetActive(true);
    }

    /// <summary>
    /// A leader can kick, view, demote, promote, mail and fight officers and elites, using all six
    /// slots; ordinary members cannot be demoted, so they get five actions with slot 5 hidden.
    /// Assigning onClick replaces the handler the slot had for the previous selection.
    /// </summary>
    private void setLeaderAction(int checkMemType)
    {
        if (checkMemType == 2)
        {
            // officer pattern
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "promote";
            mem_action4.spriteName = "mail";
            mem_action5.spriteName = "fight";

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action5_btn.gameObject).onClick = onClickFightAction;
        }

        else if (checkMemType == 3)
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "promote";
            mem_action4.spriteName = "mail";
            mem_action5.spriteName = "fight";

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action5_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 4)
        {
            // normal member
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "promote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";

            // Five actions fill slots 0 to 4, so only the last slot is hidden.
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 1)
        {
            // A second leader in the list is logged as a data error and no actions are assigned.
            FC.Debug.LogError("the guilddata is wrong! Two leader existed!");
        }
    }

    /// <summary>
    /// An officer can kick and demote elites, and kick and promote ordinary members; the leader and
    /// other officers get only view, mail and fight in the first three slots.
    /// </summary>
    private void setOfficerAction(int checkMemType)
    {
        if (checkMemType == 3)
        {
            // elite pattern
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";

            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }

        else if (checkMemType == 4)
        {
            // normal member
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "promote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";

            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }
        else
        {
            // Three actions, so slots 3 to 5 are hidden.
            mem_action0.spriteName = "PlayerInfo";
            mem_action1.spriteName = "mail";
            mem_action2.spriteName = "fight";

            actionBar_item3.gameObject.SetActive(false);
            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
        }
    }

    /// <summary>
    /// An elite can kick ordinary members, giving four actions; anyone else gets view, mail and
    /// fight.
    /// </summary>
    private void setEliteAction(int checkMemType)
    {
        if (checkMemType == 4)
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "mail";
            mem_action3.spriteName = "fight";

            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickFightAction;
        }
        else
        {
            // Same three actions as for ordinary members viewing anyone.
            mem_action0.spriteName = "PlayerInfo";
            mem_action1.spriteName = "mail";
            mem_action2.spriteName = "fight";

            actionBar_item3.gameObject.SetActive(false);
            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
        }
    }

    /// <summary>
    /// Ordinary members get view, mail and fight for every other player, whatever that player's
    /// rank.
    /// </summary>
    private void setMemberAction(int checkMemType)
    {
        mem_action0.spriteName = "PlayerInfo";
        mem_action1.spriteName = "mail";
        mem_action2.spriteName = "fight";

        actionBar_item3.gameObject.SetActive(false);
        actionBar_item4.gameObject.SetActive(false);
        actionBar_item5.gameObject.SetActive(false);

        UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
        UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
        UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
    }

    /// <summary>
    /// Shows a confirmation naming the selected member. The callback reads selectedPlayerUid when
    /// the player confirms, not when the dialog opens, so a later selection change would change the
    /// target.
    /// </summary>
    private void onClickKickAction(GameObject obj)
    {
        string strKey = StringUtil.GetString ("guild.confirm.kick", selectedPlayerName);
        ConfirmDialogeData data = new ConfirmDialogeData (
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.Both, (bool yes) => {
                // handle confirm
                if (yes) {
                    Request req = GameState.GetRequest("kick");
                    if (req != null) {
                        req.AddData("to", selectedPlayerUid);
                        GameState.SendRequest (req);
                    }
                } else {
                    // do nothing
                }
            }
        );
        GameState.PushState ("confirmDialoge", data);
    }

    /// <summary>
    /// Sends getOtherInfo; OnNetEvent pushes the player info state from the reply. The selection is
    /// cleared right away.
    /// </summary>
    private void onClickPlayerInfoAction(GameObject obj)
    {
        Request req = GameState.GetRequest("getOtherInfo");
        req.AddData("other", selectedPlayerUid.ToString());
        GameState.SendRequest(req);

        resetMemberSelection();
    }
    private void onClickDemoteAction(GameObject obj)
    {
        string strKey = StringUtil.GetString ("guild.confirm.demote");
        ConfirmDialogeData data = new ConfirmDialogeData (
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.Both, (bool yes) => {
                // handle confirm
                if (yes) {
                    Request req = GameState.GetRequest("demote");
                    if (req != null) {
                        req.AddData("to", selectedPlayerUid);
                        GameState.SendRequest (req);
                    }
                } else {
                    // do nothing
                }
            }
        );
        GameState.PushState ("confirmDialoge", data);
    }
    /// <summary>
    /// Promoting an officer (member type 2) uses the new-leader confirmation with the member's
    /// name; other ranks use the plain promote text. Only the leader's action bar offers promote on
    /// an officer.
    /// </summary>
    private void onClickPromoteAction(GameObject obj)
    {
        string strKey;
        // Chooses the confirmation text by the selected member's current rank.
        if (selectedPlayerMemType == 2)
        {
            strKey = StringUtil.GetString("guild.confirm.newLeader", selectedPlayerName);
        }
        else
        {
            strKey = StringUtil.GetString("guild.confirm.promote");
        }
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.Both, (bool yes) =>
            {
                // handle confirm
                if (yes)
                {
                    Request req = GameState.GetRequest("promote");
                    if (req != null)
                    {
                        req.AddData("to", selectedPlayerUid);
                        GameState.SendRequest(req);
                    }
                }
                else
                {
                    // do nothing
                }
            }
        );
        GameState.PushState("confirmDialoge", data);
    }
    /// <summary>
    /// Reuses the one MailItemVO for every mail, overwriting the recipient and subject flag before
    /// pushing the compose state.
    /// </summary>
    private void onClickMailAction(GameObject obj)
    {
        if (mailData == null)
        {
            return;
        }
        mailData.sendToName = selectedPlayerName;
        mailData.sendToUid = selectedPlayerUid;
        // for guild member
        mailData.nullSubject = true;

        GameState.PushState("newMessage", mailData);
        resetMemberSelection();
    }

    /// <summary>
    /// Starts a versus battle with the selected member and clears the selection.
    /// </summary>
    private void onClickFightAction(GameObject obj)
    {
        GameStateVersus.BattleVersusGuildMember(selectedPlayerUid.ToString());
        resetMemberSelection();
    }
    #endregion
    #region option page
    /// <summary>
    /// For join types 1, 2 or 3 sets curJoinType and checks exactly one box; any other value leaves
    /// both unchanged.
    /// </summary>
    private void setJoinTypeContent(int joinType)
    {
        if (joinType == (int)JoinType.ANY)
        {
            curJoinType = JoinType.ANY;
            checkBox_Any.isChecked = true;
            checkBox_Approval.isChecked = false;
            checkBox_Invite.isChecked = false;
        }
        else if (joinType == (int)JoinType.APPROVAL)
        {
            curJoinType = JoinType.APPROVAL;
            checkBox_Approval.isChecked = true;
            checkBox_Any.isChecked = false;
            checkBox_Invite.isChecked = false;
        }
        else if (joinType == (int)JoinType.INVITE)
        {
            curJoinType = JoinType.INVITE;
            checkBox_Invite.isChecked = true;
            checkBox_Any.isChecked = false;
            checkBox_Approval.isChecked = false;
        }
    }

    /// <summary>
    /// True when every character passes Char.IsLetter, which counts letters of any script; digits,
    /// spaces and punctuation fail. An empty string has no characters and passes.
    /// </summary>
    public static bool IsValidGuildTitleName(string name)
    {
        char[] charArray = name.ToCharArray();
        foreach (char c in charArray)
        {
            if (!Char.IsLetter(c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads the boxes in the order any, approval, invite and takes the first checked one; if none
    /// is checked curJoinType keeps its previous value. The titles are copied from the option
    /// labels as they are now.
    /// </summary>
    private void updateCurOptionsSetting()
    {
        // get joinType
        if (checkBox_Any.isChecked)
        {
            curJoinType = JoinType.ANY;
        }
        else if (checkBox_Approval.isChecked)
        {
            curJoinType = JoinType.APPROVAL;
        }
        else if (checkBox_Invite.isChecked)
        {
            curJoinType = JoinType.INVITE;
        }

        // set cur joinType
        curSetting.joinType = (int)curJoinType;
        curSetting.leaderAlias = op_leaderValue.text;
        curSetting.officerAlias = op_officerValue.text;
        curSetting.eliteAlias = op_eliteValue.text;
        curSetting.memberAlias = op_memberValue.text;
    }

    /// <summary>
    /// Elites and ordinary members (types 3 and 4) return without saving anything. Titles are
    /// trimmed, then checked for letters only and for duplicates; only a valid, changed set sends
    /// saveOption. Error dialogs are shown to the leader only, so an officer's invalid edit is
    /// dropped silently. The description is checked separately, so a rejected title does not stop a
    /// changed description from being sent.
    /// </summary>
    private void saveOptionsSetting()
    {
        if (guildData.guildInfo.memberType == 4 ||
            guildData.guildInfo.memberType == 3)
        {
            return;
        }

        // Refreshes curSetting from the checkboxes and labels before any comparison.
        updateCurOptionsSetting();

        // Trimming comes first, so " Chief " and "Chief" count as the same title and surrounding
        // spaces do not fail the letter check.
        curSetting.leaderAlias = curSetting.leaderAlias.Trim();
        curSetting.officerAlias = curSetting.officerAlias.Trim();
        curSetting.eliteAlias = curSetting.eliteAlias.Trim();
        curSetting.memberAlias = curSetting.memberAlias.Trim();

        // handle edit title
        if (!IsValidGuildTitleName(curSetting.leaderAlias) ||
            !IsValidGuildTitleName(curSetting.officerAlias) ||
            !IsValidGuildTitleName(curSetting.memberAlias) ||
            !IsValidGuildTitleName(curSetting.eliteAlias))
        {
            // Only the leader sees why the titles were not saved.
            if (guildData.guildInfo.memberType == 1)
            {
                string strKey = StringUtil.GetString("guild.options.guildTitleError");
                ConfirmDialogeData data = new ConfirmDialogeData(
                    strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
                );
                GameState.PushState("confirmDialoge", data);
            }
        }
        else if (curSetting.leaderAlias == curSetting.officerAlias ||
            curSetting.leaderAlias == curSetting.eliteAlias ||
            curSetting.leaderAlias == curSetting.memberAlias ||
            curSetting.officerAlias == curSetting.memberAlias ||
            curSetting.officerAlias == curSetting.eliteAlias ||
            curSetting.eliteAlias == curSetting.memberAlias)
        {
            // The six comparisons cover every pair of the four titles; for example officer "Guard"
            // and elite "Guard" stop the save here.
            if (guildData.guildInfo.memberType == 1)
            {
                string strKey = StringUtil.GetString("guild.options.guildTitleDup");
                ConfirmDialogeData data = new ConfirmDialogeData(
                    strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
                );
                GameState.PushState("confirmDialoge", data);
            }
        }
        else if (!curSetting.IsEqual(preSetting))
        {
            // preSetting is updated before sending, so a second call with the same values sends
            // nothing.
            preSetting.Clone(curSetting);

            Request req = GameState.GetRequest("saveOption");
            req.AddData("joinType", curSetting.joinType.ToString());
            req.AddData("leaderAlias", curSetting.leaderAlias);
            req.AddData("officerAlias", curSetting.officerAlias);
            req.AddData("eliteAlias", curSetting.eliteAlias);
            req.AddData("memberAlias", curSetting.memberAlias);

            GameState.SendRequest(req);
        }

        // handle edit description
        if (op_descCache != op_descValue.text)
        {
            // The cache is updated before sending so the same text is not sent twice; the guild id
            // comes from optionData loaded when the tab opened.
            op_descCache = op_descValue.text;

            Request req = GameState.GetRequest("editDesc");
            req.AddData("guildId", optionData.guildInfo.id.ToString());
            req.AddData("desc", op_descValue.text);

            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// The confirmation text includes optionData's joinExpireTime; on yes, "leave" is sent and its
    /// reply moves to chrome.
    /// </summary>
    private void onClickLeaveGuildBtn(GameObject obj)
    {
        string strKey = StringUtil.GetString(
            "guild.confirm.leave",
            new System.Object[] {
                optionData.guildInfo.joinExpireTime
            }
        );
        string strTitle = StringUtil.GetString("guild.options.leave");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, strTitle, ConfirmDialogeData.ButtonFlag.Both, (bool yes) => {
                // handle confirm
                if (yes) {
                    Request req = GameState.GetRequest("leave");
                    GameState.SendRequest(req);
                } else {
                    // do nothing
                }
            }
        );
        GameState.PushState("confirmDialoge", data);
    }


    /// <summary>
    /// The confirmation includes optionData's disbandExpireTime; the reply switches a leader to the
    /// undisband panel.
    /// </summary>
    private void onClickDisbandGuildBtn(GameObject obj)
    {
        string strKey = StringUtil.GetString(
            "guild.confirm.disband",
            new System.Object[] {
                optionData.guildInfo.disbandExpireTime
            }
        );

        string strTitle = StringUtil.GetString("guild.options.disband");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, strTitle, ConfirmDialogeData.ButtonFlag.Both, (bool yes) => {
                // handle confirm
                if (yes) {
                    Request req = GameState.GetRequest("disband");
                    GameState.SendRequest(req);
                } else {
                    // do nothing
                }
            }
        );
        GameState.PushState("confirmDialoge", data);
    }

    /// <summary>
    /// Confirms cancelling a pending disband; the reply switches a leader back to the disband
    /// panel.
    /// </summary>
    private void onClickUnDisbandGuildBtn(GameObject obj)
    {
        string strKey = StringUtil.GetString("guild.options.disbanding");
        string strTitle = StringUtil.GetString("guild.options.unDisband");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, strTitle, ConfirmDialogeData.ButtonFlag.Both, (bool yes) =>
            {
                // handle confirm
                if (yes)
                {
                    Request req = GameState.GetRequest("undisband");
                    GameState.SendRequest(req);
                }
                else
                {
                    // do nothing
                }
            }
        );
        GameState.PushState("confirmDialoge", data);
    }

    #endregion
    /// <summary>
    /// Sends the announcement only for leaders and officers (member type below 3), and only when
    /// the label differs from annouceCache.
    /// </summary>
    private void saveAnnucement()
    {
        if (guildData != null &&
            guildData.guildInfo.memberType < 3 &&
            announceValue.text != annouceCache)
        {
            Request req = GameState.GetRequest("editAnnouncement");
            if (req != null)
            {
                req.AddData("guildId", guildData.guildInfo.id.ToString());
                req.AddData("announcement", announceValue.text);
                GameState.SendRequest(req);
            }

            // The cache is updated even when no request could be built, so the same text is not
            // tried again.
            annouceCache = announceValue.text;
        }
    }

    /// <summary>
    /// Opens the crest editor with the current guild data; this state resumes through OnContinued.
    /// </summary>
    private void onClickEditCrestBtn(GameObject obj)
    {
        GameState.PushState("GuildEditCrest", guildData);
    }

    /// <summary>
    /// Requests the page that the last "lookupGuild" reply named as next, with an empty prefix and
    /// search type 1; the reply replaces leaderBoardData. Nothing is sent before a first lookup
    /// reply exists.
    /// </summary>
    public void OnClickLeaderBShowMore()
    {
        if (leaderBoardData == null)
        {
            return;
        }

        Request req = GameState.GetRequest("lookupGuild");
        if (req != null)
        {
            req.AddData("prefix", string.Empty);
            // Page and count are sent as strings here, whereas onOpenLeaderBoardPage sends them as
            // integers.
            req.AddData("page", leaderBoardData.nextPage.ToString());
            req.AddData("count", GameStateGuildGate.LOOKUP_COUNT.ToString());
            // by rank
            req.AddData("searchType", 1);
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Highlight buttons for each tab; only the open tab's is active.
    /// </summary>
    private UINode mainCheckBtn;
    private UINode membersCheckBtn;
    private UINode leaderCheckBtn;
    private UINode optionsCheckBtn;

    /// <summary>
    /// Tab content roots, shown one at a time after resetUIState hides them all.
    /// </summary>
    private UINode mainPage;
    private UINode membersPage;
    private UINode leaderPage;
    private UINode optionsPage;

    // global
    private UILabel titleGuildName;

    // main page
    private UIScrollGrid eventList;
    private UIPanel eventPanel;
    private UILabel mightValue;
    private UILabel membersValue;
    private UILabel giftLvValue;
    private UILabel announceValue;
    private UIProgressBar levelBar;
    private UILabel levelValue;
    private UILabel mightStateValue;

    // input
    private UIInput announceInput;

    /// <summary>
    /// Its click flag follows the announcement edit permission.
    /// </summary>
    private UINode mp_editAnnoBtn;

    // new added main page
    private UINode mp_crestPreview = null;
    private UILabel mp_titleValue = null;
    private UILabel mp_myMedallion = null;
    private UILabel mp_goldValue = null;
    /// <summary>
    /// Holds the loaded crest prefab; mp_crestPreview is its refObject.
    /// </summary>
    private UIReference refCrestPreview = null;
    private UINode mp_editCrestPanel;
    private UINode mp_editAnncePanel;
    private UINode mp_addGoldBtn;

    // members page
    private UILabel mem_officerValue;
    private UILabel mem_eliteValue;
    private UILabel mem_membersValue;

    private UIPanel memberPanel;
    private UIGrid memberList;

    private UINode mem_inviteBtn;
    private UINode mem_invitePanel;

    /// <summary>
    /// Parent of the six action slots, hidden whenever no other member is selected.
    /// </summary>
    private UINode mem_actionBar;

    /// <summary>
    /// Icons of the six action slots, set by sprite name for each selection.
    /// </summary>
    private UISpriteAtlas mem_action0;
    private UISpriteAtlas mem_action1;
    private UISpriteAtlas mem_action2;
    private UISpriteAtlas mem_action3;
    private UISpriteAtlas mem_action4;
    private UISpriteAtlas mem_action5;

    /// <summary>
    /// Slot roots that the role methods hide from the end when fewer than six actions apply.
    /// </summary>
    private UINode actionBar_item0;
    private UINode actionBar_item1;
    private UINode actionBar_item2;
    private UINode actionBar_item3;
    private UINode actionBar_item4;
    private UINode actionBar_item5;
    private UINode action0_btn;
    private UINode action1_btn;
    private UINode action2_btn;
    private UINode action3_btn;
    private UINode action4_btn;
    private UINode action5_btn;

    // leader board page
    private UIScrollList LeaderBoardList;
    private UILabel LeaderPage_RankValue;

    // option page
    private UICheckBox checkBox_Any;
    private UICheckBox checkBox_Approval;
    private UICheckBox checkBox_Invite;
    private UINode op_leader_bg;
    private UINode op_office_bg;
    private UINode op_elite_bg;
    private UINode op_mem_bg;

    private UILabel op_leaderValue;
    private UILabel op_officerValue;
    private UILabel op_eliteValue;
    private UILabel op_memberValue;
    private UILabel op_descValue;
    private UIInput op_descInput;

    private UILabel op_GuildOptionBtnLabel;
    /// <summary>
    /// Shared leave or disband button; its handler and clickability are reassigned on each options
    /// load.
    /// </summary>
    private UINode op_leaveGuildBtn;

    // for disband
    private UINode op_disbandPanelNode;
    private UINode op_unDisbandPanelNode;
    private UINode op_unDisbandGuildBtn;
    private UILabel op_unDisbandGuildBtnLabel;
    private UINode op_countDownPanel;
    private UILabel op_hourLabel;
    private UILabel op_minuteLabel;
    private UILabel op_secondLabel;

    /// <summary>
    /// Starts as MAIN, but OnEnterAsync sets NULL during setup and then MAIN; tab switches,
    /// getGuild routing, menus and leaderboard requests all read it.
    /// </summary>
    private PageType curPageType = PageType.MAIN;
    private JoinType curJoinType = JoinType.ANY;
    /// <summary>
    /// One mail object reused for every compose request.
    /// </summary>
    private MailItemVO mailData = new MailItemVO();

    #region LEADERBOARD
    private UINode LeaderPage_KeyListPanel;
    /// <summary>
    /// The sort key list's parent panel is shown and hidden by scaling between Vector2.one and
    /// Vector2.zero rather than deactivating it.
    /// </summary>
    private UIScrollList LeaderPage_SortKeyList;

    private UILabel LeaderPage_CurSortKey;
    private UINode LeaderPage_DescSort;
    private UINode LeaderPage_AscSort;
    private UILabel LeaderPage_SearchContent;

    /// <summary>
    /// Sent as sortDesc with each leaderboard request; SetSortIcon is the only writer.
    /// </summary>
    private bool sortDesc = true;

    /// <summary>
    /// Accumulated leaderboard reply: the first reply's whole token with later pages' guilds
    /// appended to its "guilds" array. Null means the next request starts again at offset 0 with
    /// the first-page count.
    /// </summary>
    private JToken leaderData = null;

    /// <summary>
    /// Read from the "guild" section of GDSUtil.gdsObject: the most rows to gather, and the counts
    /// asked for on the first and later pages.
    /// </summary>
    private int maxLBUpLimit;
    private int LB1stCount;
    private int LBLatterCount;

    /// <summary>
    /// Chosen sort key; its property and id are sent as orderBy and tournamentId.
    /// </summary>
    private LeaderBoardSortKey curSortProperty;
    /// <summary>
    /// Prefix of the last request; a different prefix discards leaderData so results from two
    /// searches are not mixed.
    /// </summary>
    private string latestSearchKey = string.Empty;

    private List<LeaderBoardSortKey> sortProperty;//默认的排序优先级
    private List<LeaderBoardSortKey> sortGdsProperty;//GDS的排序优先级。暂时只需要插入一次，使优先级在默认排序之前。
    /// <summary>
    /// Wrapper whose keys field is the same list object as sortProperty, so rebuilding sortProperty
    /// in place changes what the sort key store shows.
    /// </summary>
    private LeaderBoardSortKeys sortPropertyKeys;

    /// <summary>
    /// Records the direction and highlights the active arrow with the "title" colour and the other
    /// with "general". If the arrow nodes are missing it still records the direction but sends
    /// nothing.
    /// </summary>
    private void SetSortIcon(bool desc)
    {
        sortDesc = desc;
        if (LeaderPage_DescSort == null ||
            LeaderPage_AscSort == null)
        {
            return;
        }

        if (sortDesc)
        {
            LeaderPage_DescSort.SetUISettingColor("title");
            LeaderPage_AscSort.SetUISettingColor("general");
        }
        else
        {
            LeaderPage_DescSort.SetUISettingColor("general");
            LeaderPage_AscSort.SetUISettingColor("title");
        }

        // request new data
        leaderData = null;
        // A new direction changes the order of every row, so paging restarts from offset 0.
        GetLeaderBoardDataRequest();
    }

    /// <summary>
    /// Merges a "lookupGuild1" reply into leaderData. A reply holding at least the requested count
    /// (LB1stCount for the first page, LBLatterCount after) gets a {"showMore": true} entry
    /// appended to its guilds. The first reply becomes leaderData itself; later ones drop the
    /// previous trailing entry and append their guilds. With counts 20 and 10, a first reply of 20
    /// gives 21 entries and a next reply of 10 gives 20 + 10 + 1 = 31.
    /// </summary>
    private void SetLeaderBoardContent(JToken data)
    {
        if (data == null)
        {
            return;
        }
        JArray childList = data.Value<JArray>("guilds");
        int limitCount = (leaderData == null ? LB1stCount : LBLatterCount);
        // Negative configured counts are clamped to zero, in which case any non-null guilds array
        // gets a show-more entry.
        int cacheCount = Mathf.Max(0, limitCount);
        // A reply shorter than requested is taken as the end of the list and gets no show-more
        // entry.
        if (childList != null && childList.Count >= cacheCount)
        {
            JObject childItem = new JObject();
            childItem.Add("showMore", true);
            childList.Add(childItem);
        }
        // The count above is chosen from leaderData before this assignment, so the first reply is
        // measured against the first-page count.
        if (leaderData == null)
        {
            leaderData = data;
        }
        else
        {
            // Later pages extend the stored array in place; only their guilds are kept, not the
            // rest of the reply.
            JArray parent = leaderData.Value<JArray>("guilds");
            //Delete last one, which is the [show more] node.
            if (parent != null &&
                parent.Count > 0)
            {
                parent.RemoveAt(parent.Count - 1);
            }

            foreach (JToken tmpChild in childList)
            {
                parent.Insert(parent.Count, tmpChild);
            }
        }

        // Replies may carry their own sort properties, which refresh the sort list and then the
        // reward menu entry.
        UpdateGuildSortProperties(data);

        ShowRewardMenu();

        // bindings
        DataStore ds = GameState.GetDataStore(DataStore_GuildLeaderBoard);
        // The whole token is written at the store's root; the list reads it through its "guilds"
        // path and the self row through "selfGuild".
        ds.SetValue(string.Empty, leaderData);
    }

    /// <summary>
    /// Reads "sortProperties" as a JSON string and parses it into sort keys. The first parse after
    /// InitGuildLeaderData, while sortGdsProperty is null, keeps a copy as sortGdsProperty; each
    /// parse rebuilds sortProperty in place as sortGdsProperty followed by the new keys. GDS keys
    /// [A, B] give [A, B] on that first parse, and a later reply with [C] gives [A, B, C].
    /// </summary>
    private void UpdateGuildSortProperties(JToken data)
    {
        if (data == null)
        {
            return;
        }

        string sortKeys = data.Value<string>("sortProperties");
        if (!string.IsNullOrEmpty(sortKeys))
        {
            List<LeaderBoardSortKey> keys = JSON.ParseObject<List<LeaderBoardSortKey>>(sortKeys);
            if (keys != null)
            {
                if (sortProperty != null)
                {
                    sortProperty.Clear();
                }

                // On the first parse this is skipped because sortGdsProperty is still null, so the
                // GDS keys are not added twice.
                if (sortGdsProperty != null && sortGdsProperty.Count > 0)
                {
                    sortProperty.AddRange(sortGdsProperty);
                }

                // Set only once per entry, because InitGuildLeaderData resets it to null before
                // its own parse.
                if (sortGdsProperty == null)
                {
                    sortGdsProperty = new List<LeaderBoardSortKey>();
                    foreach (var key in keys)
                    {
                        sortGdsProperty.Add(key);
                    }
                }

                sortProperty.AddRange(keys);
            }
        }
        // The store is refreshed even when no sort string was present.
        GameState.GetDataStore(DataStore_GuildLeaderSortKey).SetValue(string.Empty, sortPropertyKeys);
    }

    /// <summary>
    /// Creates the JSON leaderboard store and the sort key store, then reads the "guild" section of
    /// GDSUtil.gdsObject. Without that section it returns before creating sortProperty or reading
    /// limits, leaving the counts at zero.
    /// </summary>
    private void InitGuildLeaderData()
    {
        CreateDataStoreJson(DataStore_GuildLeaderBoard);
        CreateDataStoreClass<LeaderBoardSortKeys>(DataStore_GuildLeaderSortKey);

        JToken data = (JToken)GDSUtil.gdsObject;
        JObject guildData = data.Value<JObject>("guild");
        if (guildData == null)
        {
            return;
        }

        // sortPropertyKeys.keys and sortProperty are one list, and sortGdsProperty is cleared so
        // the parse below is kept as the GDS defaults.
        sortPropertyKeys = new LeaderBoardSortKeys();
        sortProperty = new List<LeaderBoardSortKey>();
        sortPropertyKeys.keys = sortProperty;
        sortGdsProperty = null;
        UpdateGuildSortProperties(guildData);

        // Limits read after the sort keys; a missing entry reads as zero.
        maxLBUpLimit = guildData.Value<int>("maxLBUpLimit");
        LB1stCount = guildData.Value<int>("LB1stCount");
        LBLatterCount = guildData.Value<int>("LBLatterCount");
    }

    /// <summary>
    /// Wires the sort key dropdown, search, sort arrows and list bindings. The key panel stays
    /// active but is scaled to zero, which hides it. The main list reads "guilds" from the store
    /// and its show-more row calls GetLeaderBoardDataRequest; a separate row shows "selfGuild". The
    /// closing SetSortKey and SetSortIcon each try to fetch, but curPageType is NULL during entry,
    /// so nothing is sent until the tab opens.
    /// </summary>
    private void InitLeaderBoardUI(UIScreen root)
    {
        UIEventListener optSortKeyListener = UIEventListener.Get(root.GetUINode("lp_SelectSortKey").gameObject);
        optSortKeyListener.onClick = SelectSortKey;

        LeaderPage_SortKeyList = (root.GetUINode("lp_SortKeyList") as UIScrollList);
        LeaderPage_KeyListPanel = LeaderPage_SortKeyList.transform.parent.GetComponent<UINode>();
        // Active but scaled to zero, so SelectSortKey can toggle it by scale alone.
        LeaderPage_KeyListPanel.scaleSize = Vector2.zero;
        LeaderPage_KeyListPanel.gameObject.SetActive(true);

        LeaderPage_CurSortKey = (root.GetUINode("lp_CurKey") as UILabel);

        LeaderPage_DescSort = root.GetUINode("lp_desc");
        LeaderPage_AscSort = root.GetUINode("lp_asc");

        UIReference lpMyself = null;
        lpMyself = (root.GetUINode("lp_Myself") as UIReference);

        LeaderPage_SearchContent = (root.GetUINode("lp_SearchContent") as UILabel);
        UIEventListener optSearchListener = UIEventListener.Get(root.GetUINode("lp_SearchButton").gameObject);
        optSearchListener.onClick = OnClickSearchGuild;

        UIEventListener optDescListener = UIEventListener.Get(LeaderPage_DescSort.gameObject);
        optDescListener.onClick = SetDescSort;

        UIEventListener optAscListener = UIEventListener.Get(LeaderPage_AscSort.gameObject);
        optAscListener.onClick = SetAscSort;

        // The show-more row loads the next page directly, since leaderData already holds the
        // offset.
        UICustomListLink list = UICustomListLink.Link<GuildLeaderBoardItemDataLink>(LeaderBoardList, DataStore_GuildLeaderBoard, "guilds");
        list.actions.On<string>("LBClickNormalPal", OnClickLeaderBNornalItem);
        list.actions.On("LBClickShowMore", GetLeaderBoardDataRequest);

        UICustomListLink list1 = UICustomListLink.Link<GuildLeaderBoardSortKeyDataLink>(
            LeaderPage_SortKeyList,
            DataStore_GuildLeaderSortKey,
            "keys");
        list1.actions.On<LeaderBoardSortKey>("Event_SortKeyItemClick", SetSortKey);

        // The player's own guild row shares the row click handler with the main list.
        GuildLeaderBoardItemDataLink list2 = GuildLeaderBoardItemDataLink.DataLink(lpMyself, DataStore_GuildLeaderBoard, "selfGuild");
        list2.actions.On<string>("LBClickNormalPal", OnClickLeaderBNornalItem);

        // Picks the first sort property as default, then the descending direction.
        SetSortKey();
        SetSortIcon(true);
    }

    /// <summary>
    /// Sends "lookupGuild1" only while the leaderboard tab is open, and stops once the gathered
    /// entries minus the trailing one reach maxLBUpLimit. A changed search prefix resets
    /// leaderData. The offset is the entry count minus one for the show-more entry, so with 21
    /// entries the next request starts at offset 20 and asks for LBLatterCount guilds.
    /// </summary>
    private void GetLeaderBoardDataRequest()
    {
        if (curPageType != PageType.LEADER)
        {
            return;
        }

        // Count minus one leaves out the show-more entry; for example a limit of 100 stops
        // requests once 101 entries are held.
        if ((leaderData != null) && (leaderData.Value<JArray>("guilds").Count - 1 >= maxLBUpLimit))
        {
            return;
        }

        Request req = GameState.GetRequest("lookupGuild1");
        if (req != null)
        {
            // Any new request collapses an open sort key dropdown.
            if ((LeaderPage_KeyListPanel != null) && (LeaderPage_KeyListPanel.scaleSize == Vector2.one))
            {
                LeaderPage_KeyListPanel.scaleSize = Vector2.zero;
            }

            string prefix = string.Empty;
            if (LeaderPage_SearchContent != null)
            {
                prefix = LeaderPage_SearchContent.text;
            }

            req.AddData("prefix", prefix);

            // Compared before latestSearchKey is updated, so a changed prefix drops the old
            // results and starts at offset 0.
            if (!latestSearchKey.Equals(prefix))
            {
                leaderData = null;
            }

            latestSearchKey = prefix;

            // Worked out after the prefix check, so a reset here also makes the count below the
            // first-page count.
            int leaderBoardOffset = (leaderData == null ? 0 : leaderData.Value<JArray>("guilds").Count - 1);
            req.AddData("offset", leaderBoardOffset);

            int leaderCountLimit = (leaderData == null ? LB1stCount : LBLatterCount);
            req.AddData("count", leaderCountLimit);

            // The current sort key's property and id, along with the direction, decide the order
            // the server returns.
            req.AddData("orderBy", curSortProperty.property);
            req.AddData("tournamentId", curSortProperty.id);
            req.AddData("sortDesc", sortDesc);
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Asks for another guild's details by id, only while the leaderboard tab is open.
    /// </summary>
    private void GetOtherGuildRequest(string guildId)
    {
        if (curPageType != PageType.LEADER)
        {
            return;
        }

        Request req = GameState.GetRequest("getOtherGuild");
        if (req != null)
        {
            req.AddData("guildId", guildId);
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// With no key, uses the first sort property, or an empty key when there are none. The key's
    /// property is copied to a static on GuildLeaderBoardItemDataLink shared by every row, the
    /// dropdown is closed, leaderData is dropped, and the key's localized name is shown before
    /// requesting from offset 0.
    /// </summary>
    private void SetSortKey(LeaderBoardSortKey sortKey = null)
    {
        if (sortKey == null)
        {
            sortKey = new LeaderBoardSortKey();
            if (sortProperty != null && sortProperty.Count > 0)
            {
                sortKey = sortProperty[0];
            }
        }

        curSortProperty = sortKey;
        // Rows read this static to know which value to display, so it is set before new data
        // arrives.
        GuildLeaderBoardItemDataLink.property = curSortProperty.property;
        LeaderPage_KeyListPanel.scaleSize = Vector2.zero;
        leaderData = null;
        if (curSortProperty != null)
        {
            LeaderPage_CurSortKey.SetData(StringUtil.GetString(curSortProperty.stringKey));
            GetLeaderBoardDataRequest();
        }
    }

    /// <summary>
    /// Toggles the sort key dropdown by scale between fully shown and hidden.
    /// </summary>
    private void SelectSortKey(GameObject obj)
    {
        if (LeaderPage_KeyListPanel.scaleSize == Vector2.one)
        {
            LeaderPage_KeyListPanel.scaleSize = Vector2.zero;
        }
        else
        {
            LeaderPage_KeyListPanel.scaleSize = Vector2.one;
        }
    }

    private void SetDescSort(GameObject obj)
    {
        SetSortIcon(true);
    }

    private void SetAscSort(GameObject obj)
    {
        SetSortIcon(false);
    }

    /// <summary>
    /// A search always restarts paging; the prefix itself is read from the search label inside
    /// GetLeaderBoardDataRequest.
    /// </summary>
    private void OnClickSearchGuild(GameObject obj)
    {
        leaderData = null;
        GetLeaderBoardDataRequest();
    }

    /// <summary>
    /// Requests the clicked guild's details and closes an open sort key dropdown.
    /// </summary>
    private void OnClickLeaderBNornalItem(string guildId)
    {
        GetOtherGuildRequest(guildId);
        if ((LeaderPage_KeyListPanel != null) && (LeaderPage_KeyListPanel.scaleSize == Vector2.one))
        {
            LeaderPage_KeyListPanel.scaleSize = Vector2.zero;
        }
    }

    /// <summary>
    /// The reward menu item appears when any sort property has a non-empty id, the value sent as
    /// tournamentId; setMenu adds it only on the leaderboard tab.
    /// </summary>
    private void ShowRewardMenu()
    {
        bool showReward = false;
        if (sortProperty != null)
        {
            foreach (LeaderBoardSortKey item in sortProperty)
            {
                if (!string.IsNullOrEmpty(item.id))
                {
                    showReward = true;
                    break;
                }
            }
        }

        setMenu(showReward);
    }

    /// <summary>
    /// Opens the reward view with the sort keys that carry a tournament id.
    /// </summary>
    private void ShowReward(GameStateMenu.MenuDataItem item)
    {
        GameStateTournamentReward.OpenReward(GetTournamentDatas());
    }

    /// <summary>
    /// Keeps only sort keys with a non-empty id, in their sort order; the result is empty when
    /// sortProperty is null or empty.
    /// </summary>
    private List<LeaderBoardSortKey> GetTournamentDatas()
    {
        List<LeaderBoardSortKey> datas = new List<LeaderBoardSortKey>();
        if (sortProperty != null && sortProperty.Count > 0)
        {
            foreach (var item in sortProperty)
            {
                if (!string.IsNullOrEmpty(item.id))
                {
                    datas.Add(item);
                }
            }
        }
        return datas;
    }
    #endregion
    /// <summary>
    /// Opens the gold purchase state with the current guild info; the main tab's gold button is
    /// clickable only with the purchase permission.
    /// </summary>
    private void OnClickAddGold(GameObject obj)
    {
        GameState.PushState("GuildAddGold", guildData.guildInfo);
    }

    /// <summary>
    /// Saves pending edits first, then requests shop items; OnNetEvent pushes the GuildShop state
    /// from the reply.
    /// </summary>
    private void GotoGuildShop(GameStateMenu.MenuDataItem item) {
        if (curPageType == PageType.OPTIONS)
        {
            saveOptionsSetting();
        }
        if (curPageType == PageType.MAIN)
        {
            saveAnnucement();
        }
        Request req = (GameState.GetRequest("getGuildShopItems"));
        if(null != req) {
            GameState.SendRequest(req);
        }
    }

    /// <summary>
    /// Saves pending edits for the open tab before pushing the boss summon state.
    /// </summary>
    private void GotoSummonBoss(GameStateMenu.MenuDataItem item) {
        if (curPageType == PageType.OPTIONS)
        {
            saveOptionsSetting();
        }
        if (curPageType == PageType.MAIN)
        {
            saveAnnucement();
        }
        GameState.PushState("GuildSummonBoss", null);
    }

    /// <summary>
    /// Each tip icon shows the localized description for one rank in an OK-only dialog.
    /// </summary>
    private void onClickLeaderTip(GameObject obj)
    {
        string strKey = StringUtil.GetString("guild.desc.leader.tip");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
        );
        GameState.PushState("confirmDialoge", data);
    }

    private void onClickOfficerTip(GameObject obj)
    {
        string strKey = StringUtil.GetString("guild.desc.officer.tip");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
        );
        GameState.PushState("confirmDialoge", data);
    }

    private void onClickEliteTip(GameObject obj)
    {
        string strKey = StringUtil.GetString("guild.desc.elite.tip");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
        );
        GameState.PushState("confirmDialoge", data);
    }

    private void onClickMemberTip(GameObject obj)
    {
        string strKey = StringUtil.GetString("guild.desc.member.tip");
        ConfirmDialogeData data = new ConfirmDialogeData(
            strKey, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null
        );
        GameState.PushState("confirmDialoge", data);
    }

    /// <summary>
    /// Follows the same switching pattern as the other tabs. resetUIState has cleared leaderData,
    /// so the request starts from offset 0 with the current sort key, direction and search text.
    /// The reward menu entry is not rebuilt here; ShowRewardMenu does that when the reply arrives.
    /// </summary>
    private void OnClickLeaderBoardBtn(GameObject obj)
    {
        if (curPageType != PageType.LEADER)
        {
            bool bOptionPage = false;
            if (curPageType == PageType.OPTIONS)
            {
                bOptionPage = true;
            }

            bool bMainPage = false;
            if (curPageType == PageType.MAIN)
            {
                bMainPage = true;
            }

            resetUIState();
            curPageType = PageType.LEADER;
            leaderCheckBtn.gameObject.SetActive(true);
            leaderPage.gameObject.SetActive(true);

            base.SendEvent("FTE_Event_Msg", "showGuildLeaderBoard");

            // Sent after curPageType is LEADER, since the request is dropped on any other tab.
            GetLeaderBoardDataRequest();

            // Edits from the tab being left are saved after the switch, from labels that keep
            // their text while hidden.
            if (bOptionPage)
            {
                saveOptionsSetting();
            }
            if (bMainPage)
            {
                saveAnnucement();
            }
        }
    }
}
