/*
 * Runs the boss list screen. On entry it asks the server for the boss list and picks normal or
 * city-event mode from the entry argument. It then builds the screen and binds a list to the data
 * store for that mode. The "getBossList" response is split by DefineType into two stores, and the
 * static boss counts are updated. Each row (BossItemLink) shows a name, a countdown, HP progress
 * and rewards. Rows call back into the state to start a battle, open the damage rank, or request
 * the list again when their countdown ends.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.DS;
using FC.State;
using Newtonsoft.Json.Linq;
using View;
using Debug = FC.Debug;


public class BossItemLink : UIDataLink
{
	public BossListState mParent;
	private int mIndex;
	private UILabel mBossName;
	private UITimer mBossTime;
	private int mBattleId;
	private int mBossId;
	private int mBattleFunction;
	private UIProgressBar mProgressBar;
	private bool mCityMode;
	private UINode mBossDemageDatail;

	/// <summary>
	/// Reset to true on every data change. It is cleared when the countdown has already run out at
	/// bind time or when the timer ends, and OnBattleClick ignores clicks while it is false.
	/// </summary>
	private bool mCanBattle = true;

	/// <summary>
	/// Write-only. When the row is the last one (value + 1 equals the parent's bossCount, e.g.
	/// index 2 of 3), it runs the item-click handler, so mParent must be set first.
	/// </summary>
	public int index{
		set{
			mIndex = value;
			if(value + 1 == mParent.bossCount)
			{
				OnItemClick(gameObject);
			}
		}
	}
	public override void OnDataChanged (object data)
	{
		JToken rewardData = data as JToken;
		if(rewardData != null)
		{
			// bossId only builds the name key "boss.name.<id>"; the id later passed to battle
			// comes from "cardId".
			string BossId = rewardData.Value<string>("bossId");
			mBossName.text = StringUtil.GetString("boss.name." + BossId,string.Empty);
			mBattleId = rewardData.Value<int>("battleId");
			mBossId = rewardData.Value<int>("cardId");
			var count = rewardData.Value<string>("downCount");
			var dieTime = rewardData.Value<int>("dieTime");
			mCanBattle = true;
			// A downCount of "-1" marks a boss with no time limit: a text is shown, no end event
			// is hooked, and mCanBattle stays true.
			if (count == "-1")
			{
				mBossTime.text = StringUtil.GetString("boss.downcount.undying",string.Empty);
			}
			else
			{
				// Remaining seconds as measured against FC.Time.Now. For example, dieTime 1000
				// with now 1030 gives -30, so battle is blocked and the timer is set to 1.
				var leftTime = dieTime - FC.Time.Now;
				if (leftTime <= 0)
				{
					mCanBattle = false;
				}
				// Clamped to at least 1 so the timer still runs and fires OnTimerEnd, which
				// refetches the list.
				leftTime = Mathf.Max(1,leftTime);
				mBossTime.SetTimer((float)leftTime);
				mBossTime.timeEndEvent = new OnTimerEnd_(OnTimerEnd);
			}	

			var HP = rewardData.Value<int>("HP");
			var maxHP = rewardData.Value<int>("maxHP");
			// Both values are cast to float so integer division does not truncate: HP 250 of 1000
			// gives 0.25.
			mProgressBar.SetProgress((float)HP / (float)maxHP);

			// Passed on as battleFunction; OnBossBattle treats 1 as a quest boss.
			mBattleFunction = rewardData.Value<int>("guildStatus");
		}
	}

	/// <summary>
	/// Finds or adds the component, wires the click handlers, and binds the picture and rewards
	/// (path + ".rewards") to the same entry. It caches the child widgets before Sync, because
	/// OnDataChanged writes to them. City mode hides the timer and the damage detail.
	/// </summary>
	public static BossItemLink Link(UINode go, string dsID, string path,bool mode)
	{
		var list = go.GetComponent<BossItemLink>();
		if(list == (BossItemLink)null)
		{
			list = go.gameObject.AddComponent<BossItemLink>();
		}

		var tmpForItem = go.GetUINode("boss_battle");
		UIEventListener.Get(tmpForItem.gameObject).onClick = list.OnBattleClick;
		UIEventListener.Get(go.gameObject).onClick = list.OnItemClick;

		tmpForItem = go.GetUINode("boss_list_avtar");
		UIDataLinkPicture.Link(tmpForItem,dsID,path);

		tmpForItem = go.GetUINode("itemroots");
		CommonItemListDataLink.Link(tmpForItem,dsID,path + ".rewards");

		list.mCityMode = mode;
		list.mBossName   = go.GetUINode("boss_bossname") as UILabel;
		list.mBossTime = go.GetUINode("boss_time") as UITimer;
		list.mProgressBar = go.GetUINode("bossitemProgress") as UIProgressBar;
		list.mBossDemageDatail = go.GetUINode("bossdetail");
		UIEventListener.Get(list.mBossDemageDatail.gameObject).onClick = list.OnBossDetail;

		if(mode)
		{
			list.mBossTime.gameObject.SetActive(false);
			list.mBossDemageDatail.gameObject.SetActive(false);
			tmpForItem = go.GetUINode("timeIcons");
			tmpForItem.gameObject.SetActive(false);
		}
		else
		{
			list.mBossTime.gameObject.SetActive(true);
			list.mBossDemageDatail.gameObject.SetActive(true);
			tmpForItem = go.GetUINode("timeIcons");
			tmpForItem.gameObject.SetActive(false);
		}

		list.dataStoreID = dsID;
		list.dataPath = path;
		list.Sync();

		return list;
	}

	private void OnBattleClick(GameObject go)
	{
		if (mParent != null && mCanBattle) {
			mParent.OnBossBattle(mBattleId, mBossId, mBattleFunction);
		}
	}

	private void OnItemClick(GameObject go)
	{
	}

	/// <summary>
	/// Called when the countdown reaches zero. It blocks battle and asks the parent to refetch, and
	/// the response rewrites both stores.
	/// </summary>
	private void OnTimerEnd()
	{
		mCanBattle = false;
		if (mParent != null) {
			mParent.SendBossListMsg ();
		}
	}

	private void OnBossDetail(GameObject go)
	{
		mParent.OpenBossDamageRank (mBattleId);
	}
}

public class BossListLink : UIGeneralListLink
{
	private BossListState mParent;
	private bool mCityEventMode;
	public BossListLink(){}

	public void SetParent(BossListState parent)
	{
		mParent = parent;
	}
	
	public override void LinkListItem(UINode go, int index)
	{
		// Each row binds to "<dataPath>[index]", e.g. "bossList[2]" in the same store.
		var item = BossItemLink.Link(go, this.dataStoreID, this.dataPath + "[" + index + "]",mCityEventMode);
		// The parent must be set before index, because the index setter reads mParent.bossCount.
		item.mParent = mParent;
		item.index = index;
		item.Sync();
	}
	public static BossListLink Link(UINode go, string dsID, string path,bool mode)
	{
		var list = go.GetComponent<BossListLink>();
		if(list == (BossListLink)null)
		{
			list = go.gameObject.AddComponent<BossListLink>();
		}
		
		list.dataStoreID = dsID;
		list.dataPath = path;
		list.mCityEventMode = mode;
		list.Sync();
		return list;
	}
}


public class BossListState : GameState
{
    public const string StateName = "bosslist";

	private const string DataStore_BossTop = "bosstopinfo";

	private const string DataStore_BossList = "bossList";

	private const string DataStore_CityEventBossList = "cityEventBossList";
	private const string DataStore_NormalBossList = "normalBossList";

	/// <summary>
	/// Static, so hasCityBoss and hasNormalBoss can be read without this screen open. Both counts
	/// are zeroed and recounted on every getBossList response.
	/// </summary>
	private static int mCityEventBossCount = 0;
	private static int mNormalBossCount = 0;

	public override string id { get { return StateName; } }

	public static bool hasCityBoss { get { return mCityEventBossCount > 0;} }
	public static bool hasNormalBoss { get { return mNormalBossCount > 0;} }

	/// <summary>
	/// Read once in OnEnter; the rows' index setter compares against it to find the last row.
	/// </summary>
	private int mBossCount;

	public int bossCount { get { return mBossCount;} }

	private DeckTopInfoDataLink.DeckTopInfoData mDeckTopInfoData;

	private enum BossListMode
	{
		BLM_CITYEVENT,
		BLM_NORMAL,
	}

	private BossListState.BossListMode mBossListMode = BossListState.BossListMode.BLM_NORMAL;

    public override void Initialize()
    {
		CreateDataStoreClass<DeckTopInfoDataLink.DeckTopInfoData>(DataStore_BossTop);
		mDeckTopInfoData = new DeckTopInfoDataLink.DeckTopInfoData();

		CreateDataStoreJson(DataStore_CityEventBossList);
		CreateDataStoreJson(DataStore_NormalBossList);
    }

    private BossListLink mList;

    protected override void OnEnter(object data)
    {
		SendGetBossListMsg();

		// A null or empty argument, or "noraml", gives the normal list; any other string gives the
		// city-event list.
		string mode = data as string;
		if(string.IsNullOrEmpty(mode) || mode == "noraml")
		{
			mBossListMode = BossListMode.BLM_NORMAL;
		}
		else
		{
			mBossListMode = BossListMode.BLM_CITYEVENT;
		}

		var screen = CreateScreen(id);
		var go = screen.GetUINode("boss_head");
		var top = DeckTopInfoDataLink.Link(go,DataStore_BossTop,string.Empty,DeckTopInfoDataLink.TopInfoType.PARTY);
		top.topInfoType = DeckTopInfoDataLink.TopInfoType.PARTY;

		go = screen.GetUINode("boss_roots");
		// The list reads the "bossList" key inside the store for the current mode, which is the
		// key OnNetEvent writes into both stores.
		var list = BossListLink.Link(go, GetCurrentDataStore (), DataStore_BossList,(mBossListMode == BossListMode.BLM_CITYEVENT));
		list.SetParent(this);
		mList = list;

		// Counts whatever the store holds at this moment. If the value is not an array, for
		// example because nothing is stored yet, the count is 0.
		var jObj = GetDataStore (GetCurrentDataStore ()).GetValue(DataStore_BossList) as JToken;
		JArray bossList = jObj as JArray;
		if(bossList != (JArray)null)
		{
			mBossCount = bossList.Count;
		}
		else
		{
			mBossCount = 0;
		}

		UINode Home = screen.GetUINode("Home");
		UIEventListener.Get(Home.gameObject).onClick = OnClickHome;
		
		// Layer 10 is the same layer that OnLeave pops.
		PushScreen(screen, 10);
    }

    private string GetCurrentDataStore()
    {
		if (mBossListMode == BossListMode.BLM_CITYEVENT) 
		{
			return DataStore_CityEventBossList;
		}
		return DataStore_NormalBossList;
    }

    protected override void OnLeave()
    {
		mDeckTopInfoData = null;

		// Turns off the menu and background states that SetMenu activated.
		GameState.DisableState("menu");
		GameState.DisableState("Background");
		PopScreen(10);
	}

    protected override void OnPaused()
    {
    }

    /// <summary>
    /// Resyncs rows when returning from another state, such as a battle, so they show any store
    /// changes made meanwhile.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
		if(mList != (BossListLink)null)
		{
			mList.Sync();
		}
    }

    protected override void OnShow()
    {
		SetMenu();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getBossList":
				 {
					// Entries with DefineType "city" go to the city store; all others, including
					// those with no type, go to normal. For example, types city, normal and
					// missing give 1 city boss and 2 normal bosses.
					var bosses = data.SelectToken(DataStore_BossList) as JArray;
					var normalBosses = new JArray();
					var cityBosses = new JArray();
					JObject normalbossObj = new JObject();
					normalbossObj.Add(DataStore_BossList,normalBosses);

					JObject citybossObj = new JObject();
					citybossObj.Add(DataStore_BossList,cityBosses);
					mCityEventBossCount = 0;
					mNormalBossCount = 0;
					for(int i = 0,iMax = bosses.Count;i < iMax; ++i)
					{
						string type = bosses[i].Value<string>("DefineType");
						if(type == "city")
						{
							cityBosses.Add(bosses[i]);
							mCityEventBossCount++;
						}
						else
						{
							normalBosses.Add(bosses[i]);
							mNormalBossCount++;
						}
					}

					// Each store is replaced at its root with {"bossList": [...]}, matching the
					// path used in OnEnter.
					GetDataStore(DataStore_CityEventBossList).SetValue(string.Empty, citybossObj);
					GetDataStore(DataStore_NormalBossList).SetValue(string.Empty, normalbossObj);
					return true;
				 }
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// In city-event mode it always starts versus PVE with the common boss scene. Otherwise a
    /// battleFunction of 1 selects the quest boss message type and any other value the normal one;
    /// both use the same intro text key.
    /// </summary>
    public void OnBossBattle(int battleId,int bossId,int battleFunction)
    {
		if (mBossListMode == BossListMode.BLM_CITYEVENT) 
		{
			GameStateVersus.BattleVersusPVE(battleId,BattleSceneType.CommonBossScene,"bossBattle");
		}
		else if(battleFunction == 1)
		{
			BossAppearEffectState.BattlePVE(battleId,bossId,BattleSceneType.GuildQuestBossScene, BossBattleMsgType.QuestBossMsg,"quest.bossappear.normal");
		}
		else
		{
			BossAppearEffectState.BattlePVE(battleId,bossId,BattleSceneType.GuildQuestBossScene, BossBattleMsgType.NormalBossMsg,"quest.bossappear.normal");
		}
	}
	
	public void OnItemClick(int index)
	{
	}
	
	private void SetMenu()
	{
		var data = new GameStateMenu.MenuData();
		data.AddMenuItem("back", "sidebar.common.back",null,OnReturnClick);
        data.bShowBuyGems = true;
        
		ActiveState("menu", data);
		ActiveState("Background", "Art/Common/background/common_bg");
	}

	private void OnReturnClick(GameStateMenu.MenuDataItem go)
	{
		PopState();
	}
	
	private void OnClickHome(GameObject go)
	{
		PopState();

		GameState.GotoState("chrome");
	}

	/// <summary>
	/// Unlike SendGetBossListMsg, this checks the request for null before sending; rows call it
	/// when their countdown ends.
	/// </summary>
	public void SendBossListMsg()
	{
		var request = GetRequest("getBossList");
		if(request != (FC.Net.Request)null)
		{
			SendRequest(request, null);
		}
	}
	public void OpenBossDamageRank(int battleId)
	{
		var request = GetRequest("questBossRankList");
		request.AddData("battleId",battleId.ToString());
		SendRequest(request, null);
	}

	private void SendGetBossListMsg()
	{
		var request = GetRequest("getBossList");
		SendRequest(request, null);
	}
}
