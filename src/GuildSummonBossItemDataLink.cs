/*
 * Binds one guild summon boss list item to its JSON data. OnDataChanged finds the child UI nodes
 * by name, fills the icon, name, HP bar, background and date range, and picks which labels show
 * from the boss status. For battle and revive states it records a remaining time together with the
 * real time at binding. Update then counts that time down into the status timer and, once under
 * one second, asks GameStateGuildSummonBoss to send a request and stops. Clicking the item emits
 * Event_ItemClick with this item.
 */
using FC.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class GuildSummonBossItemDataLink : UIDataLink
{

	public const string Event_ItemClick = "Event_ItemClick";
	private UITimer status = null;
	/// <summary>
	/// Seconds remaining as given by the data at binding; 0 disables the countdown in Update.
	/// </summary>
	private int leftTime = 0;
	public JObject data = null;
	private UISprite arrow;
	private UISpriteSliced selectedBg;
	/// <summary>
	/// Real time at binding, the base the countdown subtracts from.
	/// </summary>
	private float startTime = -1;
	/// <summary>
	/// Current remaining seconds; set to 0 once the countdown ends, which stops Update.
	/// </summary>
	private float realLeftTime = -1;

	public override void OnDataChanged (object dataChanged)
	{
		data = dataChanged as JObject;
		UINode node = GetComponent<UINode> ();
		if (node == null)
			return;
		UIReference bossIcon = node.GetUINode ("BossSprite") as UIReference;

		UILabel bossName = node.GetUINode ("BossName") as UILabel;
		status = node.GetUINode ("BossStatus") as UITimer;

		UIProgressBar bossBlood = node.GetUINode ("BossBlood") as UIProgressBar;

		arrow = node.GetUINode ("Arrow") as UISprite;
		selectedBg = node.GetUINode ("Selected") as UISpriteSliced;
		UILabel activeState = node.GetUINode ("BossStatusDes") as UILabel;

		UILabel activeTime = node.GetUINode ("BossOpenTime") as UILabel;
		UILabel activeTimeTip = node.GetUINode ("BossOpenTimeTip") as UILabel;
		UISpriteAtlas bg = node.GetUINode ("StatusBg") as UISpriteAtlas;
		
		if (data != null)
		{
			if(bossName != null && bossIcon != null)
			{
				int cardId = data.Value<int>("card");
				// Mirrors the card value under cardId; Add runs only when the key is missing, and
				// the assignment sets it either way.
				if(data.Property("cardId") == null)
					data.Add("cardId",cardId);
				data["cardId"] = cardId;
				UIDataLinkPicture.Link(bossIcon.refObject,dataStoreID,dataPath);
				bossIcon.refObject.click = false;
				int bossId = data.Value<int>("bossId");
				bossName.SetData(StringUtil.GetString("boss.name."+bossId));
				// Selected only when its nonzero boss id equals the boss held by
				// GameStateGuildSummonBoss.
				if(bossId != 0 && bossId == GameStateGuildSummonBoss.bossId)
				{
					SetItemSelectState(true);
				}
				else
				{
					SetItemSelectState(false);
				}
			}
			if(bossBlood != null)
			{
				float maxHp = data.Value<float>("maxHP");
				float cHp = data.Value<float>("HP");
				// Fill fraction, e.g. HP 250 of maxHP 1000 gives 0.25.
				bossBlood.SetData(cHp/maxHp);
			}
			if(bg != null)
			{
				bg.SetData(data.Value<int>("status"));
			}
			// True when a date range is shown; in battle it hides the status timer and its label.
			bool bTimeNode = false;
			if(activeTime != null)
			{
				string start = data.Value<string>("start");
				string end = data.Value<string>("end");
				if(!string.IsNullOrEmpty(start) && !string.IsNullOrEmpty(end))
				{
					bTimeNode = true;
					int si = 0;
					// TryParse leaves 0 for text that is not an integer.
					int.TryParse(start,out si);
					int ei = 0;
					int.TryParse(end,out ei);
					string sStr = FC.Time.FromPosixTime(si).ToString("d") + "-" + FC.Time.FromPosixTime(ei).ToString("d");
					activeTime.SetData(sStr);
					activeTime.gameObject.SetActive(true);
					activeTimeTip.gameObject.SetActive(true);
				}
				else
				{
					activeTime.gameObject.SetActive(false);
					activeTimeTip.gameObject.SetActive(false);
				}
			}
			if(status != null)
			{
				// The same status number also drives the background sprite set above.
				GuildSummonBossStatus sta = (GuildSummonBossStatus)data.Value<int>("status");
				switch(sta)
				{
				case GuildSummonBossStatus.SLEEPING:
					status.SetData(StringUtil.GetString("guild.boss.state_1"));
					leftTime = 0;
					bossBlood.gameObject.SetActive(false);
					status.gameObject.SetActive(true);
					activeState.gameObject.SetActive(false);

					break;
				case GuildSummonBossStatus.IN_BATTLE:
					status.SetData("");
					leftTime = 0;
					// Battle countdown starts from the remaining active time, timed from now.
					leftTime = data.Value<int>("activeRemainTime");
					startTime = Time.realtimeSinceStartup; 
					bossBlood.gameObject.SetActive(true);
					status.gameObject.SetActive(true);
					activeState.SetData(StringUtil.GetString("guild.summon.activeTime"));
					activeState.gameObject.SetActive(true);
					if(bTimeNode)
					{
						activeState.gameObject.SetActive(false);
						status.gameObject.SetActive(false);
					}
					break;
				case GuildSummonBossStatus.REVIVING:
					status.SetData("");
					leftTime = data.Value<int>("leftRevive");
					startTime = Time.realtimeSinceStartup;
					bossBlood.gameObject.SetActive(false);
					status.gameObject.SetActive(true);
					activeState.SetData(StringUtil.GetString("guild.summon.reviveTime"));
					activeState.gameObject.SetActive(true);
					break;
				}

				// Seeds the countdown that Update decrements.
				realLeftTime = leftTime;
			}
		}

		// Replaces the click handler on every binding, even when data is null.
		UIEventListener.Get(gameObject).onClick = OnClickItem;
	}

	private void OnClickItem(GameObject obj)
	{
		actions.Emit<GuildSummonBossItemDataLink>(Event_ItemClick,this);
	}

	void Update()
	{
		// Example: leftTime 10 bound at real time 100; at 109.5 realLeftTime becomes 0.5 and shows
		// 0; the next frame sends the request once and sets 0, ending the countdown.
		if(leftTime != 0 &&  status != null && realLeftTime != 0)
		{
			if(realLeftTime>=1.0f)
			{
				realLeftTime = leftTime - (Time.realtimeSinceStartup - startTime);
			}
			else
			{
				GameStateGuildSummonBoss.SentRequest();
				realLeftTime = 0;
			}
			
			status.SetTimerText((int)realLeftTime);
		}
	}

	/// <summary>
	/// Uses arrow and selectedBg found in OnDataChanged, so it must follow a binding.
	/// </summary>
	public void SetItemSelectState(bool show)
	{
		arrow.gameObject.SetActive(show);
		selectedBg.gameObject.SetActive(show);
	}
}
