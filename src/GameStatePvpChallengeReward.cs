/*
 * Shows tournament reward tiers in a popup. OpenReward records which tournaments to show and asks
 * the registered state to select the first one, which sends getTournamentReward. The reply arrives
 * in OnNetEvent, is written as JSON into the shared data store, and pushes this state if it is not
 * already shown. OnEnter then builds one tab per tournament, links the rank, description, timer
 * and reward rows to that data store, and highlights the saved selection without sending a second
 * request. TournamentRewardItemDataLink fills each reward row by linking its item grid to the
 * rewards under that row's data path.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using FC;
using FC.UI;
using FC.DS;
using FC.Net;
using FC.State;

/// <summary>
/// Matches the reply fields the screen binds to: myRank, remainingTime and data, where each data
/// entry holds a rank range and its rewards.
/// </summary>
public class TournamentRewardInfo
{
    public string tournamentId;

    public class RewardDetail
    {
        public string lowRank;
        public string highRank;
        public JObject[] rewards;
    }
    public string myRank;

    public int remainingTime;

    public RewardDetail[] data;
}

public class TournamentRewardItemDataLink : UIDataLink
{
    public override void OnDataChanged(object data)
    {
        // A null tier leaves the row untouched.
        if (data == null)
        {
            return;
        }

        UINode node = GetComponent<UINode>();

        m_RankNode = node.GetUINode("RankTip");

        JToken jsonObj = data as JToken;

        string lowRank = jsonObj.SelectToken("lowRank").ToString();
        string highRank = jsonObj.SelectToken("highRank").ToString();

        string tag = StringUtil.GetString("pvp.rewards.tab.rank");
        // For a tier with lowRank 1 and highRank 10, the label shows the tab text, two spaces,
        // then "1 - 10".
        m_RankNode.SetData(tag + "  " + lowRank + " - " + highRank);

        UIGrid smallItemList = node.GetUINode("SmallItemList") as UIGrid;

        // Binding to this row's dataPath plus .rewards makes the grid show only this tier's
        // rewards.
        CommonItemListDataLink cmp = CommonItemListDataLink.Link(smallItemList, GameStateTournamentReward.TournamentRewardDataStore, this.dataPath + ".rewards", true);
        cmp.ItemClickFunction = OnRewardClick;

    }

    void OnRewardClick(int index, DeckItemVO vo)
    {
        // A click that passes no item is ignored; otherwise the card profile state opens for that
        // item.
        if (vo != null)
        {
            FC.Debug.Log("ShowCardDetail  " + vo.gid + vo.name);
            CardProfileData sendData = new CardProfileData();
            sendData.item = vo;
            Facade.Instance.stateManager.PushState("CardProfile", sendData);
        }            
    }

    UINode m_RankNode;
}

public class GameStateTournamentReward : GameState
{
    public const string StateName = "TournamentReward";
    public const string TournamentRewardDataStore = "TournamentRewardDataStore";

    public override string id { get { return StateName; } }

    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

	List<UIButtonSliced> m_lstTabs = new List<UIButtonSliced>();
	UINode m_TabPanel;
	UINode m_RewardPanel;
	UINode m_TabBtnClone;

	string m_SelectId;

    UINode m_rankNode = null;
    UINode m_DescriptionsNode = null;
    UITimer m_TimerNode = null;
    UINode m_TitleNode;

	/// <summary>
	/// Static, so OpenReward can set it before the state is entered; OnEnter reads it to build the
	/// tabs.
	/// </summary>
	static List<LeaderBoardSortKey> m_lstRewards = new List<LeaderBoardSortKey>();

    public static void OpenReward(List<LeaderBoardSortKey> lstRewards)
    {
		m_lstRewards = lstRewards;
		// The list is stored even when it is empty, but only a non-empty list whose first entry is
		// not null leads to a request.
		if (lstRewards != null && lstRewards.Count > 0 && lstRewards[0] != null) 
		{
			// Relies on the state manager holding a registered instance. SelectTab on that
			// instance sends the request whose reply opens the screen.
			GameStateTournamentReward gs = Facade.Instance.stateManager.GetState(GameStateTournamentReward.StateName) as GameStateTournamentReward;
			gs.SelectTab(lstRewards[0].id);
		}
    }

	public static void OpenReward(string id)
	{
		// Wrapping a single ID in a one-entry list gives the single-tab layout, where the title is
		// bound to the reply's title field.
		List<LeaderBoardSortKey> lst = new List<LeaderBoardSortKey>();
		LeaderBoardSortKey key = new LeaderBoardSortKey();
		key.id = id;
		lst.Add(key);
		OpenReward(lst);
	}

    public override void Initialize()
    {
        // Created once for the state's lifetime, so OnNetEvent can write the reply into it before
        // OnEnter runs.
        CreateDataStoreJson(TournamentRewardDataStore);
    }

    protected override void OnEnter(object data)
    {
		// crate screen
        UIScreen screen = CreateScreen(id);

		m_TabPanel = screen.GetUINode ("tabpanel");
		m_RewardPanel = screen.GetUINode ("rewardpanel");
		
		UINode closeBtn = screen.GetUINode("CloseBtn");
		UIEventListener.Get(closeBtn.gameObject).onClick = OnClose;

        m_TitleNode = screen.GetUINode("RewardTitle");

		m_TabBtnClone = screen.GetUINode ("TournamentBtnId");
		// The template tab stays hidden; CreateTabs clones it once for each tournament.
		m_TabBtnClone.gameObject.SetActive (false);

		CreateTabs ();
		
		m_rankNode = screen.GetUINode("Rank");
        UIGeneralNodeLink.Link(m_rankNode, TournamentRewardDataStore, "myRank", () =>
        {
            DataStoreJson ds = GameState.GetDataStore(TournamentRewardDataStore) as DataStoreJson;
            object valueObj = ds.GetValue("myRank");
            if (valueObj == null)
            {
                return string.Empty; 
            }
            return StringUtil.GetString("pvp.rewards.title.rank", new string[] {valueObj.ToString()});
        });

		m_DescriptionsNode = screen.GetUINode ("Descriptions");
		UIGeneralNodeLink.Link (m_DescriptionsNode, TournamentRewardDataStore, "desc");

		UINode rewardsList = screen.GetUINode("RewardItemList");
		UICustomListLink.Link<TournamentRewardItemDataLink>(rewardsList, TournamentRewardDataStore, "data");

		m_TimerNode = screen.GetUINode("CountDownLabel") as UITimer;
		UIGeneralCallbackLink.Link(m_TimerNode, TournamentRewardDataStore, "remainingTime", () =>
        {
            DataStoreJson ds = GameState.GetDataStore(TournamentRewardDataStore) as DataStoreJson;
            object valueObj = ds.GetValue("remainingTime");
            if (valueObj != null)
            {
                string remainingtime = valueObj.ToString();
                int outInt = 0;
                int.TryParse(remainingtime, out outInt);
                // A negative or unparsable remainingTime sets the timer to 0, since TryParse
                // leaves outInt at 0 when it fails.
                m_TimerNode.SetTimer(outInt > 0 ? outInt : 0);
            }
        });


		// open
		SelectTab (m_SelectId, false);

        UIScreen mask = CreateScreen("ScreenMask");
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

	void CreateTabs()
	{
		if (m_lstRewards == null || m_lstRewards.Count <= 0) {
			return;
		}
		// With one tournament no tabs are built and the panels sit higher; with several, tabs are
		// cloned and the panels move down.
		if (m_lstRewards.Count == 1) {
            UIGeneralNodeLink.Link(m_TitleNode, TournamentRewardDataStore, "title");
			m_TabPanel.position = new Vector2(0, -70);
			m_RewardPanel.position = new Vector2(15, 150);
		} else {
            m_TitleNode.SetData(StringUtil.GetString("guild.leaderboard.TournamentReward"));
			float y = m_TabBtnClone.size.y;
			float x = m_TabBtnClone.size.x;

			m_lstTabs.Clear();
			for (int i = 0; i < m_lstRewards.Count; i++) {
				UINode btn = UnityEngine.Object.Instantiate(m_TabBtnClone) as UINode;
				btn.gameObject.SetActive(true);
				btn.parent = m_TabBtnClone.parent;
				btn.transform.parent = m_TabBtnClone.parent.transform;
				btn.position = new Vector2(0, 0);
				// Each tab takes an equal share of the row width. With 4 tournaments, the tab at i
				// = 2 starts at 2/4 + 0.02 = 0.52 and is 0.25 wide.
				btn.unifiedPosition = new Vector2(i * 1.0f / m_lstRewards.Count + 0.02f, 0);
				btn.size = new Vector2(0, y);
				btn.unifiedSize = new Vector2(1.0f / m_lstRewards.Count, 0);
				
				UINode nameNode = btn.GetUINode("TagMightValue");
				nameNode.SetData(m_lstRewards[i].name);
				
				UIButtonSliced messages = btn.GetUINode("messages") as UIButtonSliced;
				m_lstTabs.Add(messages);
				// The button id carries the tournament ID that OnClickTab passes back to
				// SelectTab.
				messages.id = m_lstRewards[i].id;
                UIEventListener.Get(messages.gameObject).onClick = OnClickTab;
			}

			m_TabPanel.position = new Vector2(0, 10);
			m_RewardPanel.position = new Vector2(15, 230);
		}
	}

	public void SelectTab(string id, bool bsend = true)
	{
		// The selected tab gets the pressed look and the others the disabled look, set in both the
		// sliced and normal states.
		foreach (UIButtonSliced btn in m_lstTabs) {
			if (btn.id == id) {
				btn.slicedData = btn.pressSliceData;
                btn.normalSliceData = btn.pressSliceData;
			} else {
				btn.slicedData = btn.disableSliceData;
                btn.normalSliceData = btn.disableSliceData;
			}
		}
		m_SelectId = id;
		if (bsend) {
			// Only the reply to this request fills the data store, and OnNetEvent then opens the
			// screen.
			Request request = GameState.GetRequest("getTournamentReward");
			request.AddData("tournamentId", m_SelectId);
			GameState.SendRequest(request);
		}
	}

    void OnClickTab(GameObject obj)
    {
		UINode tab = obj.GetComponent<UINode>();
		SelectTab(tab.id, true);
    }

    protected override void OnLeave()
    {
		m_SelectId = string.Empty;
        // The two pops match the mask and reward screens pushed in OnEnter.
        PopScreen(18);
        PopScreen(18);
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id) 
        {
            case ("getTournamentReward"):
            {
                    // The whole reply replaces the store's root value, which every link set up in
                    // OnEnter reads.
                    GameState.GetDataStore(TournamentRewardDataStore).SetValue(string.Empty, data.ToString());
					// When the screen is already shown, only the store is updated and the state is
					// not pushed a second time.
					if (!isShow) {
                		GameState.PushState(this.id, null);
					}
                    return true;
                }

            default:
                return false;
        }
    }

    void OnClose(GameObject obj)
    {
        base.PopState();
    }

}
