/*
 * Lists guilds from lookupGuild replies in a scrolling grid and lets the player search by name
 * prefix, page through results, view one guild's details and join it or request to join.
 * OnEnterAsync builds the full-screen UI, creates a data store whose "list" value backs the grid,
 * and fills it from the GuildLookupVO the state was entered with. It then waits for the crest
 * preview prefab before wiring the buttons. Each later lookupGuild reply goes through
 * CreateGuildItemList, which appends rows and relinks the grid. A row click opens the detail
 * panel, which sends join or request calls; a getGuild reply while the panel flag is set moves on
 * to GuildMain. OnLeave clears the list and deletes the store.
 */
using System;
using System.Collections;
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FC.Net;
using System.Collections.Generic;


class GameStateGuildJoin : GameState
{
    public const string StateName = "GuildJoin";
    public const string DataStore_GuildJoin = "DataStoreGuildJoin";

    /// <summary>
    /// Holds the latest lookup reply; showMoreGuildItem asks for its nextPage.
    /// </summary>
    private GuildLookupVO guildLookupData;
    /// <summary>
    /// The guild whose details are shown. OnOpenGuildDetailInfo sets it and onClickJoinBtn reads
    /// it.
    /// </summary>
    private GuildItem curGuildItem;
    private GuildItemDataList itemDataList;
    /// <summary>
    /// Prefix of the last accepted search, reused by showMoreGuildItem so that later pages belong
    /// to the same search.
    /// </summary>
    private string lastPrefixStr = string.Empty;
    /// <summary>
    /// Reused for every detail view; each of its crest fields is overwritten before the preview is
    /// redrawn.
    /// </summary>
    private CrestSetting curCrestSetting = new CrestSetting();

    /// <summary>
    /// True from a row click until the detail close button is pressed. OnNetEvent handles getGuild
    /// only while it is set.
    /// </summary>
    private bool bDetailInfoShow = false;

    private UIScrollGrid guildItemGrid;

    private UINode detailInfoNode;
    private UINode maskNode;
    private UINode joinBtnNode;

    private UILabel guildNameLabel;
    private UILabel leaderLabel;
    private UILabel rankLabel;
    private UILabel mightLabel;
    private UILabel membersLabel;
    private UILabel levelsLabel;
    private UILabel descLabel;
    private UILabel joinBtnLabel;
    private UILabel prefixLabel;

    private UIInput prefixInput;

    private UINode crestPriview;
    private UIReference crestRef;

    private UIScreen backMaskScreen;

    public GameStateGuildJoin()
    {
    }

    public override string id
    {
        get { return StateName; }
    }

    /// <summary>
    /// Accepts only letters, digits and underscores. Char.IsLetterOrDigit counts non-Latin letters
    /// too. An empty string has no characters to reject and returns true, so a blank search is
    /// allowed.
    /// </summary>
    public static bool IsValidGuildString(string name)
    {
        foreach (var c in name.ToCharArray())
        {
            if (c != '_' && !Char.IsLetterOrDigit(c))
            {
                return false;
            }
        }
        return true;
    }
    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override IEnumerator OnEnterAsync(object data)
    {
        guildLookupData = data as GuildLookupVO;
        if (guildLookupData == null)
        {
            FC.Debug.LogWarning("The guildLookupData is null! Cann't enter GuildJoin!");
            PopState();
        }

        UIScreen root = CreateScreen(StateName);

        detailInfoNode = root.GetUINode("DetailInfo");
        maskNode = root.GetUINode("Mask");

        guildNameLabel = root.GetUINode("detailInfo_title") as UILabel;
        leaderLabel = root.GetUINode("value_leader") as UILabel;
        rankLabel = root.GetUINode("value_rank") as UILabel;
        mightLabel = root.GetUINode("value_might") as UILabel;
        membersLabel = root.GetUINode("value_mem") as UILabel;
        levelsLabel = root.GetUINode("value_level") as UILabel;
        descLabel = root.GetUINode("GuildDescLabel") as UILabel;
        joinBtnLabel = root.GetUINode("Join_label") as UILabel;

        prefixLabel = root.GetUINode("name") as UILabel;
        prefixLabel.SetData(string.Empty);

        guildItemGrid = root.GetUINode("GuildItemList") as UIScrollGrid;

        // The store must exist before CreateGuildItemList runs, because that method writes into
        // the store through initDataStore and links the grid to it.
        this.registerDataStore();
        itemDataList = new GuildItemDataList();
        this.CreateGuildItemList();

        crestRef = root.GetUINode("Crest_P") as UIReference;
        // The state waits here for the crest preview prefab held by crestRef, which
        // setDetailInfoContent later reads through refObject. The buttons below are wired only
        // after this wait ends.
        yield return Coroutines.Run(UIHelper.SetOTAPrefabAsync(crestRef, GuildCrestUtil.OTA_CrestPreviewPath));

        UINode closeBtn = root.GetUINode("CloseBtn");
        if (closeBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
            listener.onClick = onClickCloseBtn;
        }
        UINode closeBtn_DetailInfo = root.GetUINode("detailInfo_CloseBtn");
        if (closeBtn_DetailInfo != null)
        {
            UIEventListener listener = UIEventListener.Get(closeBtn_DetailInfo.gameObject);
            listener.onClick = onClickDetailInfoCloseBtn;
        }

        joinBtnNode = root.GetUINode("JoinBtn");
        if (joinBtnNode != null)
        {
            UIEventListener listener = UIEventListener.Get(joinBtnNode.gameObject);
            listener.onClick = onClickJoinBtn;
        }

        prefixInput = root.GetUINode("NameTextBg").GetComponent<UIInput>();
        if (prefixInput != null)
        {
        }

        UINode createBtn = root.GetUINode("CreateBtn");
        if (createBtn != null)
        {
            // The node named CreateBtn runs the guild search.
            UIEventListener.Get(createBtn.gameObject).onClick = onClickSearchBtn;
        }
        // new UI desc
        fixHardCodeStr(root, "title", "guild.join.title");
        fixHardCodeStr(root, "static_label_create", "guild.join.search");
        fixHardCodeStr(root, "GuildNameLabel", "guild.join.guildname");
        fixHardCodeStr(root, "MembersLabel", "guild.join.members");
        fixHardCodeStr(root, "MightLabel", "guild.join.might");
        fixHardCodeStr(root, "RuleLabel", "guild.join.rule");

        fixHardCodeStr(root, "title_leader", "guild.join.detail.leader");
        fixHardCodeStr(root, "title_rank", "guild.join.detail.rank");
        fixHardCodeStr(root, "title_might", "guild.join.detail.might");
        fixHardCodeStr(root, "title_mem", "guild.join.detail.members");
        fixHardCodeStr(root, "title_level", "guild.join.detail.level");
        // end
        PushScreen(root, ScreenLayers.FullScreen);
    }
    private void fixHardCodeStr(UINode root,string nodePath,string keyStr)
    {
        UILabel label = root.GetUINode(nodePath) as UILabel;
        string str = StringUtil.GetString(keyStr);
        label.SetData(str);
    }

    protected override void OnLeave()
    {
        // Clearing the list and deleting the store undo what OnEnterAsync set up.
        PopScreen(ScreenLayers.FullScreen);
        itemDataList.list.Clear();
        this.unregisterDataStore();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getGuild":
                {
                    // Handled only while the detail flag is set. onClickJoinBtn hides the panel
                    // without clearing the flag, so a getGuild event that arrives after a join
                    // still passes this check.
                    if (!isShow || !bDetailInfoShow) return false;
                    GuildVO vo = JSON.ParseObject<GuildVO>(data.ToString());
                    // This list state is replaced by GuildMain, which receives the parsed guild.
                    PopState();
                    PushState("GuildMain", vo);
                    return true;
                }
            case "lookupGuild":
                {
                    if (!isShow) return false;
                    GuildLookupVO guildLookupData = JSON.ParseObject<GuildLookupVO>(data.ToString());
                    if (guildLookupData == null)
                    {
                        FC.Debug.Log("shit..the GuildLookupData is null..");
                        return false;
                    }
                    // The newest reply replaces the stored one, so the next show-more request uses
                    // its nextPage.
                    this.guildLookupData = guildLookupData;
                    this.CreateGuildItemList();
                    return true;
                }
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// 此方法需在 ItemDataList 初始化完毕之后调用
    /// </summary>
    private void CreateGuildItemList()
    {
        if (guildLookupData == null) return;
        // If the list is not empty, its last row is removed before new rows are appended; after a
        // full page, that row is the show-more placeholder. Example: a first reply of 16 guilds
        // makes 17 rows (16 plus the placeholder). A next reply of 5 drops the placeholder and
        // adds 5, giving 21 rows and no placeholder, since 5 differs from LOOKUP_COUNT.
        int cnt = itemDataList.list.Count;
        if (cnt > 0)
        {
            itemDataList.list.RemoveAt(cnt - 1);
        }
        foreach (GuildItem item in guildLookupData.guilds)
        {
            GuildItemData data = new GuildItemData();
            data.item = item;
            itemDataList.list.Add(data);
        }
        // Only a page exactly LOOKUP_COUNT long gets a trailing row with showMore set and no guild
        // item; a shorter page ends the list.
        if (guildLookupData.guilds.Length == GameStateGuildGate.LOOKUP_COUNT)
        {
            GuildItemData data = new GuildItemData();
            data.showMore = true;
            itemDataList.list.Add(data);
        }

        // Every call replaces the store value and relinks the grid. Row clicks open the detail
        // panel, and the show-more action requests the next page.
        this.initDataStore(itemDataList);
        UICustomListLink link = UICustomListLink.Link<GuildItemDataLink>(guildItemGrid, DataStore_GuildJoin, "list");
        link.actions.On<GuildItem>("ClickNormalPal", OnOpenGuildDetailInfo);
        link.actions.On("ClickShowMore", showMoreGuildItem);
    }

    private void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen, ScreenLayers.FullScreen);
        }
        else
        {
            RemoveScreen("ScreenMask", ScreenLayers.FullScreen);
        }
    }

    /// <summary>
    ///  datastore
    /// </summary>
    private void registerDataStore()
    {
        this.CreateDataStoreClass<GuildItemDataList>(DataStore_GuildJoin);
    }

    private void unregisterDataStore()
    {
        this.DeleteDataStore(DataStore_GuildJoin);
    }

    private void initDataStore(GuildItemDataList itemList)
    {
        DataStore ds = GetDataStore(DataStore_GuildJoin);
        ds.SetValue("list", itemList.list);
    }
    private void onClickCloseBtn(GameObject obj)
    {
        // Uses the same stack rule as the gate: pop back if questexplore is stacked, or else go to
        // chrome.
        if (IsStateInStack("questexplore"))
        {
            PopState();
        }
        else
        {
            GotoState("chrome");
        }
    }
    private void onClickDetailInfoCloseBtn(GameObject obj)
    {
        maskNode.gameObject.SetActive(false);
        detailInfoNode.gameObject.SetActive(false);
        bDetailInfoShow = false;
    }
    /// <summary>
    /// Requests the page after the last reply, using the last searched prefix. The reply is
    /// appended through OnNetEvent and CreateGuildItemList.
    /// </summary>
    public void showMoreGuildItem()
    {
        Request req = GetRequest("lookupGuild");
        if (req != null)
        {
            req.AddData("prefix", lastPrefixStr);
            req.AddData("page", guildLookupData.nextPage.ToString());
            req.AddData("count", GameStateGuildGate.LOOKUP_COUNT.ToString());
            req.AddData("searchType", GameStateGuildGate.searchType.ToString());
            SendRequest(req);
        }
    }

    public void OnOpenGuildDetailInfo(GuildItem item)
    {
        maskNode.gameObject.SetActive(true);
        detailInfoNode.gameObject.SetActive(true);
        bDetailInfoShow = true;
        curGuildItem = item;
        this.setDetailInfoContent(item);
    }
    private void setDetailInfoContent(GuildItem item)
    {
        if (item == null) return;
        guildNameLabel.SetData(item.name);
        leaderLabel.SetData(item.leader);
        rankLabel.SetData(item.rank);
        mightLabel.SetData(item.mights);
        membersLabel.SetData(item.members + "/" + item.maxMember);
        levelsLabel.SetData(item.level);
        descLabel.SetData(item.desc);
        // joinType 1 means direct join and 2 means sending a request, matching onClickJoinBtn. Any
        // other value disables the button and shows the invite text instead.
        if (item.joinType == 1)
        {
            joinBtnNode.enabled = true;
            joinBtnLabel.SetData(StringUtil.GetString("guild.CreatOrJoin.join"));
        }
        else if (item.joinType == 2)
        {
            joinBtnNode.enabled = true;
            joinBtnLabel.SetData(StringUtil.GetString("guild.join.request"));
        }
        else
        {
            joinBtnNode.enabled = false;
            joinBtnLabel.SetData(StringUtil.GetString("guild.main.invite.desc"));
        }

        crestPriview = crestRef.refObject;

        // The item's five crest fields are copied into the shared setting before the preview is
        // redrawn.
        curCrestSetting.crestShapeID = item.crestShapeId;
        curCrestSetting.crestStyleID = item.crestStyleId;
        curCrestSetting.crestEmblemID = item.crestEmblem;
        curCrestSetting.crestBaseColorID = item.crestBaseColor;
        curCrestSetting.crestPrimaryColorID = item.crestPrimaryColor;
        GuildCrestUtil.UpdateCrestPreview(crestPriview, curCrestSetting);
    }
    private void onClickJoinBtn(GameObject obj)
    {
        // With no guild picked nothing happens. For a joinType other than 1 or 2 no request is
        // sent, yet the panel still closes.
        if (curGuildItem == null) return;
        if (curGuildItem.joinType == 1)    //direct access
        {
            Request req = GetRequest("join");
            req.AddData("guildId", curGuildItem.id.ToString());
            SendRequest(req);
        }
        else if (curGuildItem.joinType == 2)   // apply
        {
            Request req = GetRequest("request");
            req.AddData("guildId", curGuildItem.id.ToString());
            SendRequest(req);
        }
        maskNode.gameObject.SetActive(false);
        detailInfoNode.gameObject.SetActive(false);
    }
    /// <summary>
    /// 点击搜索，搜索公会信息
    /// </summary>
    private void onClickSearchBtn(GameObject obj)
    {
        // The input is trimmed before validation, so leading and trailing spaces are accepted but
        // inner spaces fail the check.
        string prefixStr = prefixInput.value.Trim();
        if (!IsValidGuildString(prefixStr))
        {
            string desc = StringUtil.GetString("guild.create.guildnameDesc");
            ConfirmDialogeData data = new ConfirmDialogeData(desc, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null, false);
            // An invalid prefix opens an OK-only confirm dialog and nothing is sent.
            GameState.PushState("confirmDialoge", data);
            return;
        }
        lastPrefixStr = prefixStr;
        // The list is emptied before sending, so when the reply arrives CreateGuildItemList finds
        // zero rows and builds a fresh list without removing a row.
        itemDataList.list.Clear();

        Request req = GetRequest("lookupGuild");
        if (req != null)
        {
            req.AddData("prefix", lastPrefixStr);
            req.AddData("page", "0");
            req.AddData("count", GameStateGuildGate.LOOKUP_COUNT.ToString());
            req.AddData("searchType", GameStateGuildGate.searchType.ToString());
            SendRequest(req);
        }
    }
}
