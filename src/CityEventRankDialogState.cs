/*
 * Shows the ranking dialog for one city event, with one tab for individual rankings and one for
 * guild rankings. Entering the state builds the screen, checks the normal tab, empties the grid
 * and hides the self row. A tab click sends a request carrying the event id taken from the entry
 * data. OnNetEvent stores the reply in the store for that tab and, when isShow is true, links the
 * grid to the reply's "top" array and the self row to its "self" object. The guild flag set there
 * is read by each row link to pick its icon and view-button state.
 */
using UnityEngine;
using FC.Net;
using FC.UI;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.State;

public class CityEventRankDialogState : FC.State.GameState 
{ 
    public override string id { get { return StateName; } }
    public override bool HidePrevious { get { return false; } }
    public static string StateName = "cityevent_rankdialog";
    /// <summary>
    /// Read by CityEventRankItemDataLink.OnDataChanged, so it must be set before the row links
    /// sync.
    /// </summary>
    public bool guildMode { get { return mIsGuildMode; } }

    private FC.UI.UIGrid mRankRoot;
    private FC.UI.UINode mSelfRoot;
    private string mAreaId;
    private bool mIsGuildMode = false;
    private UIButtonSliced mNormalTab;
    private UIButtonSliced mGuildTab;
    string DataStore_NormalRank = "cityevent_normalrank";
    string DataStore_GuildRank = "cityevent_guildrank";

    public override void Initialize()
    {
        // Both stores are created up front so OnNetEvent can write to either one, whichever tab's
        // reply comes first.
        CreateDataStoreJson(DataStore_GuildRank);
        CreateDataStoreJson(DataStore_NormalRank);
    }

    protected override void OnEnter(object data = null)
    {
        // The entry data must not be null, because ToString on null throws; its text is later sent
        // as "eventId" by both tabs.
        mAreaId = data.ToString();
        var screen = CreateScreen(id);

        UINode normalRankTab = screen.GetUINode("normalRankTab");
        var tab = normalRankTab as UIButtonSliced;
        tab.SetChecked(true);
        mNormalTab = tab;
        UIEventListener.Get(normalRankTab.gameObject).onClick = OnNormalRankTab;

        UINode guildRankTab = screen.GetUINode("guildRankTab");
        UIEventListener.Get(guildRankTab.gameObject).onClick = OnGuildRankTab;
        mGuildTab = guildRankTab as UIButtonSliced;

        UINode rankRoot = screen.GetUINode("RankingItemList");
        mSelfRoot = screen.GetUINode("MyRef");
        mRankRoot = rankRoot as UIGrid;
        // Starts with zero rows; rows appear only after a rank reply sets the count through the
        // list link.
        mRankRoot.count = 0;
        var closeBtn = screen.GetUINode("CloseBtn");
        UIEventListener.Get(closeBtn.gameObject).onClick = OnClose;
       
        GameState.DisableState("menu");
        
        mSelfRoot.gameObject.SetActive(false);
        PushScreen(screen);

        // ShowMask(true, 10) here and on continue is paired with ShowMask(false, 10) on leave and
        // pause, so the mask is up only while this dialog is active.
        QuestEventMgr.ShowMask(true, 10);
    }

    protected override void OnLeave()
    {
        QuestEventMgr.ShowMask(false, 10);
    }

    protected override void OnPaused()
    {
        QuestEventMgr.ShowMask(false, 10);
    }

    protected override void OnContinued(string prevID)
    {
        QuestEventMgr.ShowMask(true, 10);
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch(id)
        {
            case "cityEventGetRankList":
            {
                var store = GetDataStore(DataStore_NormalRank);
                // The empty path replaces the whole store root with the reply, so "top", "self"
                // and "scoreId" resolve directly under it.
                store.SetValue(string.Empty, data);
                if (isShow)
                {
                    int scoreId = data.Value<int>("scoreId");
                    // Set before linking because Link calls Sync at once, and each row's
                    // OnDataChanged reads guildMode then.
                    mIsGuildMode = false;
                    mSelfRoot.gameObject.SetActive(true);
                    CityEventRankItemListDataLink.Link(mRankRoot, DataStore_NormalRank, "top",scoreId,this);
                    CityEventRankItemDataLink.Link(mSelfRoot, DataStore_NormalRank, "self", scoreId, this);
                }
                break;
            }

            case "cityEventGetGuildRankList":
            {
                var store = GetDataStore(DataStore_GuildRank);
                store.SetValue(string.Empty, data);
                if (isShow)
                {
                    int scoreId = data.Value<int>("scoreId");
                    mIsGuildMode = true;
                    mSelfRoot.gameObject.SetActive(true);
                    CityEventRankItemListDataLink.Link(mRankRoot, DataStore_GuildRank, "top", scoreId,this);
                    CityEventRankItemDataLink.Link(mSelfRoot, DataStore_GuildRank, "self", scoreId,this);
                }
                break;
            }
        }

        // Returns false for every id, including the two handled above.
        return false;
    }

    void OnNormalRankTab(GameObject go)
    {
        // Both check states are set here on click, before any reply, so the tabs switch even if
        // the request gets no answer.
        mNormalTab.SetChecked(true);
        mGuildTab.SetChecked(false);
        var request = GetRequest("cityEventGetRankList");
        request.AddData("eventId", mAreaId);
        SendRequest(request);
    }

    void OnGuildRankTab(GameObject go)
    {
        mNormalTab.SetChecked(false);
        mGuildTab.SetChecked(true);
        var request = GetRequest("cityEventGetGuildRankList");
        request.AddData("eventId", mAreaId);
        SendRequest(request);
    }

    void OnClose(GameObject go)
    {
        PopState();
    }

    public void OnViewPlayer(string playerID)
    {
        // Compares as strings because row links pass the uid as text. Your own row opens
        // "playerInfo" with a new PlayerInfo, and no request is sent.
        if (PlayerInfoUtil.uid.ToString() == playerID)
        {
            var playerInfo = new PlayerInfo();
            GameState.PushState("playerInfo", playerInfo);
            return;
        }

        // Other players are fetched with "getOtherInfo"; the switch in OnNetEvent has no case for
        // that reply.
        var request = GetRequest("getOtherInfo");
        request.AddData("other", playerID);
        SendRequest(request);
    }
}
