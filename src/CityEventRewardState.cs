/*
 * Shows the reward dialog for a city event, with normal and guild tabs sharing one data store.
 * Entering binds the reward list to the store's "rewards" array and checks the normal tab. A tab
 * click sends a request with the stored area id, and either reply replaces the whole store, which
 * refreshes the list through its links.
 */
using UnityEngine;
using FC.Net;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;

public class CityEventRewardState : FC.State.GameState 
{ 
    public override string id { get { return StateName; } }
    public override bool HidePrevious { get { return false; } }
    public static string StateName = "cityevent_rewarddialog";
    string DataStore_CityEventReward = "cityevent_rankreward";
    string areaId;

    UIButtonSliced mNormalTab;
    UIButtonSliced mGuildTab;

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_CityEventReward);
    }

    protected override void OnEnter(object data = null)
    {
        // Gives null when the entry data is not a string, and that null is then sent as "eventId".
        areaId = data as string;
        var screen = CreateScreen(id);
        UINode itemsRoot = screen.GetUINode("RewardItemList");
        // Linked while the store is still empty; rows appear only when a reply fills "rewards".
        CityEventRewardListDataLink.Link(itemsRoot, DataStore_CityEventReward, "rewards");
        var closeBtn = screen.GetUINode("CloseBtn");
        UIEventListener.Get(closeBtn.gameObject).onClick = OnClose;
        UINode normalRankTab = screen.GetUINode("normalRankTab");
        var tab = normalRankTab as UIButtonSliced;
        tab.SetChecked(true);
        mNormalTab = tab;
        UIEventListener.Get(normalRankTab.gameObject).onClick = OnClickNormal;

        UINode guildRankTab = screen.GetUINode("guildRankTab");
        UIEventListener.Get(guildRankTab.gameObject).onClick = OnClickGuild;
        mGuildTab = guildRankTab as UIButtonSliced;
        GameState.DisableState("menu");
        QuestEventMgr.ShowMask(true, 10);
        PushScreen(screen);
    }

    protected override void OnLeave()
    {
        QuestEventMgr.ShowMask(false, 10);
    }

    /// <summary>
    /// Unlike the rank dialog, pause and continue leave the mask alone, so it is hidden only on
    /// leave.
    /// </summary>
    protected override void OnPaused()
    {
    }

    protected override void OnContinued(string prevID)
    {
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if(id == "cityEventGetRankRwards")
        {
            var store = GetDataStore(DataStore_CityEventReward);
            // Both replies write the same store root, so the list shows whichever reply arrived
            // last, even if the other tab is the checked one.
            store.SetValue(string.Empty, data);
            // Returns true only for these two reward ids; any other id returns false.
            return true;
        }
        if(id == "cityEventGetGuildRankRwards")
        {
            var store = GetDataStore(DataStore_CityEventReward);
            store.SetValue(string.Empty, data);
            return true;
        }
        return false;
    }

    public void OnClose(GameObject go)
    {
        PopState();
    }

    void OnClickGuild(GameObject go)
    {
        mNormalTab.SetChecked(false);
        mGuildTab.SetChecked(true);
        var request = GetRequest("cityEventGetGuildRankRwards");
        request.AddData("eventId", areaId);
        SendRequest(request);
    }

    void OnClickNormal(GameObject go)
    {
        mNormalTab.SetChecked(true);
        mGuildTab.SetChecked(false);
        var request = GetRequest("cityEventGetRankRwards");
        request.AddData("eventId", areaId);
        SendRequest(request);
    }
}
