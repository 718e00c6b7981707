/*
 * Holds the progress-bar rows of a boss time list, a clock timer, and a card reward popup.
 * Progress values set for rows that are not bound yet are cached and applied when the row is
 * bound. A timer value set before the timer node is found is held and applied in Link.
 * CardRewardState shows a card from the "questmove_bak" store and closes on a delayed click. It
 * hides the quest mask and reports the action finished on leave or on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using FC;
using FC.UI;
using FC.DS;
using FC.State;
using Newtonsoft.Json.Linq;
using Debug = FC.Debug;

public class BossTimeItemLink : UIDataLink
{
	private UIProgressBar mProgressBar;
	private UINode mEffect;
	/// <summary>
	/// Finds or adds the component and takes the progress bar from the node itself once. It looks
	/// up the effect node on every call.
	/// </summary>
	public static BossTimeItemLink Link(UINode go, string dsID, string path)
	{
		var list = go.GetComponent<BossTimeItemLink>();
		if(list == (BossTimeItemLink)null)
		{
			list = go.gameObject.AddComponent<BossTimeItemLink>();
		}
		if(list.mProgressBar == (UIProgressBar)null)
		{
			list.mProgressBar = go.gameObject.GetComponent<UIProgressBar>();
		}
		
		
		list.mEffect = go.GetUINode("bosstime_effects");
		
		list.dataStoreID = dsID;
		list.dataPath = path;
		list.Sync();
		
		return list;
	}

	public override void OnDataChanged (object data)
	{

	}

	public void SetProgress(float progress)
	{
		// Fetches the bar from this object on every call, so it works even when Link did not cache
		// one; does nothing if none is found.
		mProgressBar = GetComponent<FC.UI.UIProgressBar>();
		if(mProgressBar != (UIProgressBar)null){
			mProgressBar.SetProgress(progress);
		}
	}

	public void PlayEffect(bool play)
	{
		if(mEffect != (UINode)null){
			if(play)
			{
				mEffect.gameObject.SetActive(true);
			}
			else
			{
				mEffect.gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.LogError("PlayEffect mEffect is null !!!");
		}

	}
	
}

public class BossTimeListLink : UIGeneralListLink
{
	public struct BossItemCacheData{
		public float progress;
		public bool effect;
	};

	/// <summary>
	/// mItems maps row index to bound row and is cleared in Link. mItemsCache keeps values for rows
	/// that were not bound when the values were set.
	/// </summary>
	Dictionary<int,BossTimeItemLink> mItems = new Dictionary<int, BossTimeItemLink>();
	Dictionary<int,BossItemCacheData> mItemsCache = new Dictionary<int, BossItemCacheData>();

	//timer
	private UITimer mBossTimer;
	private float mLimitTime;
	public BossTimeListLink(){}
	
	public override void LinkListItem(UINode go, int index)
	{
		var item = BossTimeItemLink.Link(go, this.dataStoreID, this.dataPath + "[" + index + "]");
		if(!mItems.ContainsKey(index))
		{
			mItems.Add(index,item);
		}
		else
		{
			mItems[index] = item;
		}

		// Cached values are applied on bind and kept, so a rebind reapplies them. A cache entry
		// made only by SetItemProgress has effect false, so the effect is hidden.
		if(mItemsCache.ContainsKey(index))
		{
			item.SetProgress(mItemsCache[index].progress);
			item.PlayEffect(mItemsCache[index].effect);
		}

		item.Sync();
	}
	public static BossTimeListLink Link(UINode go, string dsID, string path)
	{
		var list = go.GetComponent<BossTimeListLink>();
		if(list == (BossTimeListLink)null)
		{
			list = go.gameObject.AddComponent<BossTimeListLink>();
		}
		list.mItems.Clear();
		list.dataStoreID = dsID;
		list.dataPath = path;

		list.mBossTimer = go.GetUINode("boss_timer") as UITimer;
		// Positive only when SetTimer ran before the timer node was known.
		if(list.mLimitTime > 0)
		{
			list.mBossTimer.SetTimer(list.mLimitTime, UITimer.TimerFormat.Clock);
		}

		list.Sync();
		
		return list;
	}

	/// <summary>
	/// Sets the value directly on a bound row, otherwise stores it in the cache. For example,
	/// SetItemProgress(3, 0.5f) before row 3 exists caches {0.5, false}. The struct is read,
	/// changed and written back because the dictionary returns a copy.
	/// </summary>
	public void SetItemProgress(int index,float progress)
	{
		if(mItems.ContainsKey(index))
		{
			mItems[index].SetProgress(progress);
		}
		else
		{
			if(mItemsCache.ContainsKey(index))
			{
				var newItem = mItemsCache[index];
				newItem.progress = progress;
				mItemsCache[index] = newItem;
			}
			else{
				var item = new BossItemCacheData();
				item.progress = progress;
				mItemsCache.Add(index,item);
			}
		}
	}

	public void PlayEffect(int index, bool play = true)
	{
	}

	/// <summary>
	/// Zeroing mLimitTime once the timer exists stops a later Link from restarting it with an old
	/// value.
	/// </summary>
	public void SetTimer(float val)
	{
		if(mBossTimer != (UITimer)null)
		{
			mLimitTime = 0;
			mBossTimer.SetTimer(val, UITimer.TimerFormat.Clock);
		}
		else
		{
			mLimitTime = val;
		}
	}
}

public class CardRewardState : GameState
{
	#region const
	public const string StateName = "cardreward";
	#endregion

	#region override
	public override string id { get { return StateName; } } 

	public override bool HidePrevious{get{return false;}}

	public const string DataStore_MoveBak = "questmove_bak";

	#endregion

	public override void Initialize ()
	{
		CreateDataStoreJson(DataStore_MoveBak);
	}

	protected override void OnEnter(object data = null){
		// On any failure the mask is hidden and the action is reported finished, so the quest flow
		// continues without this screen.
		try{
			QuestEventMgr.ShowMask(true,18);
			var screen = CreateScreen(id);
			var node = screen.GetUINode("Panel");
			UIEventListener.Get(node.gameObject).onClick = OnItemClick;

			node = screen.GetUINode("Card");
			UIEventListener.Get(node.gameObject).onClick = OnItemClick;
			mBossName = screen.GetUINode("card_bossname") as UILabel;

			// The entry argument is a path in the "questmove_bak" store; the card name key is
			// built from path + ".id".
			var path = data as string;
			if(path != (string)null)
			{
				var figure = UIDataLinkFigure.Link(node, DataStore_MoveBak, path,0.8f,1.5f,1.5f);
				
				var idJson = GetDataStore(DataStore_MoveBak).GetValue(path + ".id") as JToken;
				if(idJson != (JToken)null)
				{
					mBossName.text = StringUtil.GetString("card.name." + idJson.ToString(), string.Empty);
				}
			}
			SoundHelper.PlaySFX("SFX/Quest/Piece",1);
			// Opening time, used to delay closing by click.
			mBeginTime = UnityEngine.Time.realtimeSinceStartup;

			PushScreen(screen,18);
		}
		catch(System.Exception e)
		{
			Debug.LogError("CardRewardState error message is " + e.Message + " stack is " + e.StackTrace);
			QuestEventMgr.ShowMask(false,18);
			QuestEventMgr.Instance.ActionFinished();
		}
	}

	private float mBeginTime;
	/// <summary>
	/// Mirrors the failure path in OnEnter: hides the mask, pops layer 18 and reports the action
	/// finished.
	/// </summary>
	protected override void OnLeave()
	{
		QuestEventMgr.ShowMask(false,18);
		PopScreen(18);
		QuestEventMgr.Instance.ActionFinished();
	}

	private void OnItemClick(GameObject go)
	{
		// Clicks within 1.4 s of real time are ignored. For example, opened at 10.0, a click at
		// 11.0 does nothing and a click at 11.5 closes the state.
		if(UnityEngine.Time.realtimeSinceStartup - mBeginTime > 1.4f)
		{
			PopState();
		}
	}
	private UILabel mBossName;
}
