/*
 * Drives the event center screen. A "getEventCenterInfo" response is parsed into EventCenterVO,
 * reordered so always-on events come last, and filtered by squad locks, the beginner offer and
 * player level. It is then timestamped and stored in "EventCenterDataStore". Entering the state
 * binds the store's EventItems to rows of EventItemDataLink; a row emits "click_Event_Item" when
 * clicked or when its id equals the static SelectID. The state then moves the highlight and fills
 * the header, text and reward grid. "Go now" checks the stored timestamp against the event's
 * countdown before navigating to the event's direct target.
 */
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Time = UnityEngine.Time;

/// <summary>
/// List link for an event's rewards: the whole list is set on the node, and each child row is bound
/// to its own element through CommonItemDataLink.
/// </summary>
public class EventCenterRewardDataLink : UIDataListLink
{
	private UINode node_;

	public override void OnDataChanged(object data)
	{
		if (this.node_ == null)
		{
			this.node_ = base.gameObject.GetComponent<UINode>();
		}
		if (this.node_ == null)
		{
			return;
		}
		this.node_.SetData(data);
	}

	public override void LinkListItem(UINode node, int index)
	{
		// The element path is dataPath followed by the bracketed index, so a dataPath of "rewards"
		// and index 2 give "rewards[2]".
		CommonItemDataLink.Link(node, base.dataStoreID, base.dataPath + "[" + index + "]", false);
	}

	/// <summary>
	/// Reuses an existing component on the node or adds one, and sets both store id and path before
	/// Sync so the first sync reads the new binding.
	/// </summary>
	public static EventCenterRewardDataLink Link(UINode go, string dsID, string path)
	{
		EventCenterRewardDataLink eventCenterRewardDataLink = go.GetComponent<EventCenterRewardDataLink>();
		if (eventCenterRewardDataLink == null)
		{
			eventCenterRewardDataLink = go.gameObject.AddComponent<EventCenterRewardDataLink>();
		}
		eventCenterRewardDataLink.dataStoreID = dsID;
		eventCenterRewardDataLink.dataPath = path;
		eventCenterRewardDataLink.Sync();
		return eventCenterRewardDataLink;
	}
}
/// <summary>
/// One event as parsed from the response JSON. downCount is read as seconds remaining when the list
/// was received, img2 is the row picture, img3 the header picture, and direct with posID go to
/// Module.Goto.
/// </summary>
public class EventItemInfo
{
	public int id;

	public string start;

	public string end;

	public int downCount;

	public string name;

	public string content;

	public string img1;

	public string img2;

	public string img3;

	public Newtonsoft.Json.Linq.JObject[] rewards;

	public string direct;

	public string posID;

	public bool isAlways;
}
public class EventCenterVO
{
	public int curId;

	public List<EventItemInfo> EventItems;

	/// <summary>
	/// Realtime in seconds when the last event list was stored; it is shared by all instances and
	/// read by IsOver.
	/// </summary>
	public static float time = 0;
	/// <summary>
	/// True once more seconds have passed since the stored time than downCount; for example, time
	/// 100, downCount 60 and now 161 give 61 &gt; 60, so the event is over.
	/// </summary>
	public static bool IsOver(int downCount)
	{
		if (Time.realtimeSinceStartup - time > downCount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Id of the first non-null item, or 0 when the list is null or holds no items; OnEnter uses it
	/// as the default selection.
	/// </summary>
	public int FirstID
	{
		get
		{
			if (this.EventItems == null)
			{
				return 0;
			}
			for (int i = 0; i < this.EventItems.Count; i++)
			{
				if (this.EventItems[i] != null)
				{
					return this.EventItems[i].id;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Moves every isAlways item to the end while other items keep their order. Walking backwards
	/// reverses the moved items, so [A always, B, C always] becomes [B, C, A].
	/// </summary>
	public void Sort()
	{
		if (this.EventItems == null)
		{
			return;
		}
		if (this.EventItems.Count <= 0)
		{
			return;
		}
		int count = this.EventItems.Count;
		List<EventItemInfo> list = new List<EventItemInfo>();
		// Runs backwards so RemoveAt does not shift indices not yet visited.
		for (int i = count - 1; i >= 0; i--)
		{
			if (this.EventItems[i].isAlways)
			{
				list.Add(this.EventItems[i]);
				this.EventItems.RemoveAt(i);
			}
		}
		this.EventItems.AddRange(list);
	}
	/// <summary>
	/// Removes, in place, items the player cannot use now: EditParty links whose squad is locked,
	/// BeginnerOffer when haveBeginOffer is false, and playeraddpoint at level 10 or below.
	/// </summary>
	public void Filter()
	{
		if (this.EventItems == null)
		{
			return;
		}
		int count = this.EventItems.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			// A posID such as "EditParty_2" loses its prefix and parses to 2, giving squad index
			// 1. An unparsable rest gives 0, then -1, clamped to 0, so the index stays within 0 to
			// 2.
			if (this.EventItems[i].direct == "EditParty" && !string.IsNullOrEmpty(this.EventItems[i].posID))
			{
				int value = 0;
				string text = this.EventItems[i].posID;
				string oldValue = "EditParty_";
				string s = text.Replace(oldValue, string.Empty);
				int.TryParse(s, out value);
				value--;
				value = ((value >= 0)?value:0);
				value = ((value <= 2)?value:2);
				if (DeckProxy.GetInstance().IsSquadLocked(value))
				{
					this.EventItems.RemoveAt(i);
					// Skips the other checks, because index i now holds a different item or lies
					// past the end.
					continue;
				}
			}
			if (this.EventItems[i].direct == "BeginnerOffer" && !GlobalInfoUtil.haveBeginOffer)
			{
				this.EventItems.RemoveAt(i);
			}
            else if (this.EventItems[i].direct == "playeraddpoint" && PlayerInfoUtil.level <= 10)//point item limit level 11
            {
                this.EventItems.RemoveAt(i);
            }
		}
	}
}
/// <summary>
/// Row binding for one event: it shows the name, picture and remaining time, and reports clicks
/// through "click_Event_Item" with the row's node and data path.
/// </summary>
public class EventItemDataLink : UIDataLink
{
	private EventItemInfo m_itemInfo;

	private UINode m_rootNode;

	public override void OnDataChanged(object data)
	{
		// The root node and click handler are set on every data change; onClick is assigned rather
		// than added to, so repeated changes do not stack handlers.
		this.m_rootNode = base.gameObject.GetComponent<UINode>();
		UIEventListener.Get(this.m_rootNode.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickItem);
		this.m_itemInfo = (data as EventItemInfo);
		if (this.m_itemInfo == null)
		{
			return;
		}
		UINode nameNode = this.m_rootNode.GetUINode("id_name");
		UIHelper.SetData(nameNode, this.m_itemInfo.name);
		UINode texNode = this.m_rootNode.GetUINode("id_tex");
		GameStateMiniGame.LoadImage("ArtOTA/EventCenter/" + this.m_itemInfo.img2, texNode);
		UINode timeIcon = this.m_rootNode.GetUINode("time_Icon");
		UINode timeNode = this.m_rootNode.GetUINode("id_Time");
		if (this.m_itemInfo.isAlways)
		{
			UIHelper.SetData(timeNode, string.Empty);
			UIHelper.Visiable(timeIcon, false);
		}
		else
		{
			UIHelper.Visiable(timeIcon, true);
			int downCount = this.m_itemInfo.downCount;
			// downCount is split into whole days, hours within the day and minutes within the
			// hour; for example, 5400 gives 0 days, "01" hours and "30" minutes, shown as
			// "01H:30M".
			string days = downCount / 86400 + StringUtil.GetString("arena.listitem.downcount.day", new object[0]);
			string hours = this._getFormatString(downCount / 3600 % 24);
			string minutes = this._getFormatString(downCount / 60 % 60);
			// Shows the days for a day or more; otherwise hours and minutes are shown.
			if (downCount / 86400 >= 1)
			{
				UIHelper.SetData(timeNode, days);
			}
			else
			{
				UIHelper.SetData(timeNode, string.Concat(new string[]
				{
					hours,
					"H:",
					minutes,
					"M"
				}));
			}
			// Red only when under one hour remains overall: days below 1 and hours below 1 means
			// downCount below 3600.
			if (downCount / 3600 % 24 < 1 && downCount / 86400 < 1)
			{
				UIHelper.SetLabelColor(timeNode, "red");
			}
			else
			{
				UIHelper.SetLabelColor(timeNode, "general");
			}
		}
		// The row whose id matches the preselected id announces itself as soon as it is bound, so
		// the state shows its details without a click.
		if (this.m_itemInfo.id == GameStateEventCenter.SelectID)
		{
			base.actions.Emit<EventItemInfo, UINode, string>("click_Event_Item", this.m_itemInfo, this.m_rootNode, base.dataPath);
		}
	}

	/// <summary>
	/// Pads to two digits: 7 gives "07", while 12 stays "12".
	/// </summary>
	private string _getFormatString(int t)
	{
		return (t >= 10) ? t.ToString() : ("0" + t.ToString());
	}

	private void OnClickItem(GameObject obj)
	{
		base.actions.Emit<EventItemInfo, UINode, string>("click_Event_Item", this.m_itemInfo, this.m_rootNode, base.dataPath);
	}
}

public class GameStateEventCenter : GameState
{
	public const string StateName = "eventCenter";

	public const string ClickEventItem = "click_Event_Item";

	/// <summary>
	/// Highlight that is moved under whichever row is selected; it stays hidden until the first
	/// selection.
	/// </summary>
	private UINode m_selectNode;

	private UINode m_headNameNode;

	private UINode m_headTexNode;

	private UINode m_contextNode;

	private UINode m_rewardNode;

	private UINode m_rewardGrid;

	private UIPanel m_contentPanel;

	/// <summary>
	/// Id to preselect. It is set from FirstID or the OnEnter argument, read by each row when
	/// bound, and reset to 0 on leave.
	/// </summary>
	public static int SelectID;

	private EventItemInfo m_CurrEventInfo;

    /// <summary>
    /// Set when a request asks to open the screen; the next "getEventCenterInfo" response clears it
    /// and decides whether to open.
    /// </summary>
    public static bool showEventCenter = false;
    public static void ReqEventCenter(bool bretry, bool mark, bool open = false)
	{
		// Does nothing during the first-time experience; otherwise it forwards to the registered
		// "eventCenter" state instance.
		if (GameStateFTE.IsInFte)
		{
			return;
		}
		GameStateEventCenter gameStateEventCenter = Facade.Instance.stateManager.GetState("eventCenter") as GameStateEventCenter;
		gameStateEventCenter.ReqEventCenterInfo(bretry, mark, open);
	}

	/// <summary>
	/// Collects all three image paths of each stored event under the same ArtOTA/EventCenter/
	/// prefix the loaders below use; returns an empty list when nothing is stored.
	/// </summary>
	public static List<string> GetOTAList()
	{
		EventCenterVO eventCenterVO = GameState.GetDataStore("EventCenterDataStore").GetValue(string.Empty) as EventCenterVO;
		List<string> list = new List<string>();
		if (eventCenterVO != null && eventCenterVO.EventItems != null)
		{
			foreach (EventItemInfo current in eventCenterVO.EventItems)
			{
				list.Add("ArtOTA/EventCenter/" + current.img1);
				list.Add("ArtOTA/EventCenter/" + current.img2);
				list.Add("ArtOTA/EventCenter/" + current.img3);
			}
		}
		return list;
	}
	public override string id
	{
		get
		{
			return "eventCenter";
		}
	}
	public override void Initialize()
	{
		base.CreateDataStoreClass<EventCenterVO>("EventCenterDataStore");
	}
	public override bool HidePrevious
	{
		get
		{
			return false;
		}
	}
	public override bool OnNetEvent(string id, JToken data)
	{
		if (id == "getEventCenterInfo")
		{
			EventCenterVO eventCenterVO = JSON.ParseObject<EventCenterVO>(data.ToString());
			// Sort runs before Filter, and the time stamp is taken as the list is stored so IsOver
			// measures from this response.
			eventCenterVO.Sort();
            eventCenterVO.Filter();
            EventCenterVO.time = Time.realtimeSinceStartup;
			GameState.GetDataStore("EventCenterDataStore").SetValue(string.Empty, eventCenterVO);
            GameStateChrome.UpdateEventCenter();
            // Opens only for a pending open request, with at least one event, and while the
            // download screen is not showing. A showing summon screen is left for chrome first,
            // then the download state is pushed with this state as target and the image list.
            if (GameStateEventCenter.showEventCenter)
            {
                GameStateEventCenter.showEventCenter = false;
                if (eventCenterVO != null && eventCenterVO.EventItems != null && eventCenterVO.EventItems.Count > 0)
                {
                    GameStateDownload gameStateDownload = base.GetState("Download") as GameStateDownload;
                    if (!GameStateDownload.isShow)
                    {
                        GameStateSummon gameStateSummon = base.GetState("summon") as GameStateSummon;
                        if (gameStateSummon.isShow)
                        {
                            Module.Goto("chrome", null);
                        }
                        GameStateDownload.PushState(GameStateEventCenter.StateName, null, GameStateEventCenter.GetOTAList());
                    }
                }
            }
			return true;
		}
		return false;
	}
	protected override void OnEnter(object data)
	{
		EventCenterVO eventCenterVO = GameState.GetDataStore("EventCenterDataStore").GetValue(string.Empty) as EventCenterVO;
		if (eventCenterVO != null)
		{
			GameStateEventCenter.SelectID = eventCenterVO.FirstID;
		}
		// When given, data must be a boxed int event id, and it overrides the first item as the
		// selection.
		if (data != null)
		{
			GameStateEventCenter.SelectID = (int)data;
		}
		UIScreen uIScreen = base.CreateScreen("eventCenter");
		UINode closeBtn = uIScreen.GetUINode("Close_Btn");
		UIEventListener.Get(closeBtn.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClose);
		this.m_selectNode = uIScreen.GetUINode("item_Selected");
		this.m_selectNode.gameObject.SetActive(false);
		this.m_headNameNode = uIScreen.GetUINode("id_head_name");
		this.m_headTexNode = uIScreen.GetUINode("id_head_tex");
		this.m_contextNode = uIScreen.GetUINode("id_content");
		this.m_rewardNode = uIScreen.GetUINode("rewardpanel");
		this.m_rewardGrid = uIScreen.GetUINode("awardgrid");
		this.m_contentPanel = (uIScreen.GetUINode("contentPanel") as UIPanel);
		UINode goNowBtn = uIScreen.GetUINode("goNowBtn");
		UIEventListener.Get(goNowBtn.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnGoNow);
		UINode eventItemGrid = uIScreen.GetUINode("eventItemGrid");
		// Each EventItems element gets an EventItemDataLink row, and their click events arrive at
		// OnClickEventItem.
		UICustomListLink listLink = UICustomListLink.Link<EventItemDataLink>(eventItemGrid, "EventCenterDataStore", "EventItems");
		listLink.actions.On<EventItemInfo, UINode, string>("click_Event_Item", new FC.Action<EventItemInfo, UINode, string>(this.OnClickEventItem));
		UIScreen mask = base.CreateScreen("ScreenMask");
		// The mask and then the screen are pushed on layer 18; OnLeave pops twice to remove both.
		base.PushScreen(mask, 18);
		base.PushScreen(uIScreen, 18);
	}
	protected override void OnLeave()
	{
		GameStateEventCenter.SelectID = 0;
		base.PopScreen(18);
		base.PopScreen(18);
	}
	/// <summary>
	/// bretry sets the request's needRetry, a false showmark drops "ConnectingMask" from the
	/// request data, and open marks the response to open the screen.
	/// </summary>
	public void ReqEventCenterInfo(bool bretry, bool showmark, bool open)
	{
		Request request = GameState.GetRequest("getEventCenterInfo");
		if (request != null)
		{
			request.needRetry = bretry;
			if (!showmark)
			{
				request.data.Remove("ConnectingMask");
			}
			GameState.SendRequest(request, null);
            if (open == true)
            {
                GameStateEventCenter.showEventCenter = true;
            }
		}
	}
	private void OnClose(GameObject obj)
	{
		base.PopState();
	}
	private void OnGoNow(GameObject obj)
	{
		// Does nothing until an item is selected. If the countdown has run out since the list was
		// fetched, it shows a tip and re-requests the list with retry and mask instead of
		// navigating.
		if (this.m_CurrEventInfo == null)
		{
			return;
		}
		if (EventCenterVO.IsOver(this.m_CurrEventInfo.downCount))
		{
			string @string = StringUtil.GetString("eventCenter.main.tip", new object[0]);
			ConfirmDialogeData confirmDialogeData = new ConfirmDialogeData(@string, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null, false, 0);
			GameState.PushState("confirmDialoge", confirmDialogeData);
			GameStateEventCenter.ReqEventCenter(true, true, false);
			return;
		}
		string direct = this.m_CurrEventInfo.direct;
		string posID = this.m_CurrEventInfo.posID;
		// An empty direct leaves the screen open; otherwise the state closes before Module.Goto,
		// and GoogleQuest also signs in or starts Google Play Games services.
		if (string.IsNullOrEmpty(direct))
		{
			return;
		}
		base.PopState();
		Module.Goto(direct, posID);
		if (direct == "GoogleQuest")
		{
			this.OnGoogleQuestClick();
		}
	}
	private void OnGoogleQuestClick()
	{
		if (GoogleGameCenter.Instance.IsAuthenticated())
		{
			GoogleGameCenter.Instance.StartGPGS();
		}
		else
		{
			GoogleGameCenter.Instance.ManualAuthenticate();
		}
	}
	private void OnClickEventItem(EventItemInfo info, UINode node, string path)
	{
		// Stored before the null checks, so a null info also clears what OnGoNow acts on.
		this.m_CurrEventInfo = info;
		if (info == null || null == node || null == this.m_selectNode)
		{
			return;
		}
		// Reparents the highlight in both the UI tree and the transform tree, then resets its
		// layout to zero offset and full unified size so it covers the row.
		this.m_selectNode.parent = node;
		this.m_selectNode.transform.parent = node.transform;
		this.m_selectNode.gameObject.SetActive(true);
		this.m_selectNode.position = Vector2.zero;
		this.m_selectNode.unifiedPosition = Vector2.zero;
		this.m_selectNode.size = Vector2.zero;
		this.m_selectNode.unifiedSize = Vector2.one;
		this.m_selectNode.scaleSize = Vector2.one;
		UIHelper.SetData(this.m_headNameNode, info.name);
		GameStateMiniGame.LoadImage("ArtOTA/EventCenter/" + info.img3, this.m_headTexNode);
		UIHelper.SetData(this.m_contextNode, string.Empty);
		UIHelper.SetData(this.m_contextNode, info.content);
		if (info.rewards != null && info.rewards.Length > 0)
		{
			this.m_rewardNode.gameObject.SetActive(true);
			UIGrid uIGrid = this.m_rewardGrid as UIGrid;
			// One column per reward. Above 6 rewards the panel becomes draggable from the left
			// edge; otherwise the grid is centred at x = 240 - (n - 1) * 48, so 3 rewards give
			// 144.
			uIGrid.column = info.rewards.Length;
			UIPanel uIPanel = this.m_rewardNode as UIPanel;
			if (info.rewards.Length > 6)
			{
				uIPanel.dragPanel = true;
				uIGrid.position = Vector2.zero;
			}
			else
			{
				uIPanel.dragPanel = false;
				uIGrid.position = new Vector2((float)(240 - (info.rewards.Length - 1) * 48), 0f);
			}
			// With rewards shown, the text panel is shorter (212 high at y 376) than without them
			// (312 high at y 330).
			this.m_contentPanel.position = new Vector2(0f, 376f);
			this.m_contentPanel.size = new Vector2(607f, 212f);
			// Reward rows bind to the clicked item's data path plus ".rewards" in the same store.
			CommonItemListDataLink commonItemListDataLink = CommonItemListDataLink.Link(this.m_rewardGrid, "EventCenterDataStore", path + ".rewards", true);
			commonItemListDataLink.ItemClickFunction = new FC.Action<int, DeckItemVO>(this.OnRewardClick);
		}
		else
		{
			this.m_rewardNode.gameObject.SetActive(false);
			this.m_contextNode.position = Vector2.zero;
			this.m_contentPanel.position = new Vector2(0f, 330f);
			this.m_contentPanel.size = new Vector2(607f, 312f);
		}
	}
	private void OnRewardClick(int index, DeckItemVO vo)
	{
		// Opens the card profile for a clicked reward; a null item does nothing.
		if (vo != null)
		{
			CardProfileData cardProfileData = new CardProfileData();
			cardProfileData.item = vo;
			Facade.Instance.stateManager.PushState("CardProfile", cardProfileData);
		}
	}
}
