/*
 * Fills a deck summary panel and keeps it in sync. Link binds named child nodes to properties of
 * DeckTopInfoData under one data store, then syncs. OnDataChanged fetches that data object from
 * the store. It recolours the cost label against the cost limit and shows either the party or the
 * upgrade panel. DeckTopInfoData stores nothing; each property recomputes on every read from
 * DeckProxy and the player info helpers.
 */
using UnityEngine;
using FC.UI;
using FC.DS;

namespace View
{
	public class DeckTopInfoDataLink : UIDataLink
	{
		UINode totalATK;
		UINode totalHP;
		UISpriteAtlas sp_rank;
		UILabel teamCost;
		UINode deckNum;
		UINode playerGold;
		new public enum TopInfoType
		{
			PARTY,
			UPGRADE,
		}
		
		[SerializeField]
		UINode upgradePanel;

		[SerializeField]
		UINode partyPanel;

		public TopInfoType topInfoType;

		DeckTopInfoData data;
		
		public DeckTopInfoDataLink()
		{
		
		}
		
		public override void OnDataChanged(DataStore ds)
		{
			if(ds != null)
			{
				data = ds.GetValue(dataPath) as DeckTopInfoData;

				if(data != null)
				{
					// Strictly greater: a cost of 52 over a limit of 50 turns red, while 50 over
					// 50 stays general.
					if(data.teamCost > data.maxBp)
					{
						teamCost.SetUISettingColor("red");
					}
					else
					{
						teamCost.SetUISettingColor("general");
					}

					// Any other type value leaves both panels as they were.
					switch(topInfoType)
					{
					case TopInfoType.PARTY:
						partyPanel.gameObject.SetActive(true);
						upgradePanel.gameObject.SetActive(false);
						break;
					case TopInfoType.UPGRADE:
						partyPanel.gameObject.SetActive(false);
						upgradePanel.gameObject.SetActive(true);
						break;
					}
				}
			}	

		}
		
		/// <summary>
		/// Its property names match the binding paths Link passes, such as "totalHp" and "cost".
		/// </summary>
		public class DeckTopInfoData
		{
			public DeckTopInfoData()
			{
			}

			public int totalHp
			{
				get
				{
					return PartyUtil.GetSumByProperty("HP",DeckProxy.GetInstance().GetCurTeam());
				}
			}

			public int totalAtk
			{
				get
				{
					return PartyUtil.GetSumByProperty("ATK",DeckProxy.GetInstance().GetCurTeam());
				}
			}

			public string deckRank
			{
				get
				{
						return PartyUtil.GetDeckRankByStar(DeckProxy.GetInstance().GetCurPartyType(),DeckProxy.GetInstance().GetCurTeam());
				}
			}

			public string cost
			{
				get
				{
					// A team cost of 42 with a limit of 50 reads "42/50".
					return teamCost + "/" + maxBp;
				}
			}

			public int teamCost
			{
				get
				{
					return DeckProxy.GetInstance().CaculateTotalCost();
				}
			}
			
			public int maxBp
			{
				get{return PlayerInfoUtil.maxBP;}
			}
			
			public string cardTip
			{
				// Unlike cost, this string puts spaces around the slash.
				get{return PlayerInfoUtil.currCardCount+" / "+ GDSUtil.GetCurLevelMaxCardNum();}
			}
			
			public int playerGold
			{
				get{return PlayerInfoUtil.gold;}
			}
			
		}

		/// <summary>
		/// The component on the node is reused if present, so calling Link again rebinds the same
		/// instance.
		/// </summary>
		public static DeckTopInfoDataLink Link (UINode go, string dsID, string path, TopInfoType topInfoType)
		{
			var veg = go.GetComponent<DeckTopInfoDataLink>();
			if (veg == null)
				veg = go.gameObject.AddComponent<DeckTopInfoDataLink>();

			veg.dataStoreID = dsID;
			veg.dataPath = path;
			veg.topInfoType = topInfoType;

			// The rank is bound only when the "Rank" node is a UISpriteAtlas. Any other node type
			// leaves sp_rank null and unbound.
			veg.sp_rank = go.GetUINode("Rank") as UISpriteAtlas;

			if(veg.sp_rank != null)
			{
				UIGeneralNodeLink.Link(veg.sp_rank,veg.dataStoreID,"deckRank");
			}

			veg.totalHP = go.GetUINode("TotalHp");
			UIGeneralNodeLink.Link(veg.totalHP, veg.dataStoreID, "totalHp");

			veg.totalATK = go.GetUINode("TotalAtk");
			UIGeneralNodeLink.Link(veg.totalATK, veg.dataStoreID, "totalAtk");

			veg.teamCost = go.GetUINode("TotalCost") as UILabel;
			UIGeneralNodeLink.Link(veg.teamCost, veg.dataStoreID, "cost");

			veg.deckNum = go.GetUINode("DeckNum");
			UIGeneralNodeLink.Link(veg.deckNum,veg.dataStoreID,"cardTip");
			
			veg.playerGold = go.GetUINode("PlayerGold");
			UIGeneralNodeLink.Link(veg.playerGold,veg.dataStoreID,"playerGold");

			// These lookups overwrite any panels assigned through the serialized fields.
			veg.partyPanel = go.GetUINode("Party");
			veg.upgradePanel = go.GetUINode("Upgrade");

			veg.Sync();

			return veg;
		}
	}
}
