/*
 * Deck and party queries over the "card" and "deck" data stores, for the QUEST and ARENA party
 * types. Deck arrays hold card gids. They are resolved to DeckItemVO objects through
 * allCardsDictionary, which reparses every card on each access. Two static caches, one for the
 * rank letter and one for each group's leader, are keyed by party type and filled lazily. They
 * stay until ClearData or the per-type Clear methods empty them, so callers must clear after a
 * deck changes. Parse failures are logged and turn into null, 0 or false.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using System.Linq;
using FC.DS;
using Newtonsoft.Json.Linq;
using UnityEngine;
using StringSplitOptions = System.StringSplitOptions;

public class PartyUtil
{
	/// <summary>
	/// Cache for each party type. An empty string means the rank has not been computed yet.
	/// </summary>
	private static Dictionary<DeckProxy.PartyType, string> teamRank;
	/// <summary>
	/// Cache of leader cards for each party type. An empty list triggers a rebuild on the next
	/// GetAllLeader call.
	/// </summary>
	private static Dictionary<DeckProxy.PartyType, List<DeckItemVO>> teamAllLeaders;
	
	private static Dictionary<int, DeckItemVO> allCardsDictionary_ = null;    //存放全部的卡牌信息
	
	/// <summary>
	/// There is no caching here. Each get builds a new dictionary by reparsing the whole card
	/// store, so callers should read it once into a local, as GetCardsInDeck and GetAllLeader do.
	/// </summary>
	public static Dictionary<int, DeckItemVO> allCardsDictionary
	{
		get
		{
			allCardsDictionary_ = new Dictionary<int, DeckItemVO>();
			// 得到card的数据对象
			JArray cardArray = FC.Facade.Instance.dataStoreManager.GetDataStore("card").GetValue<JArray>(string.Empty);
			// 解析
			if (cardArray != null)
			{			
				foreach (JToken card in cardArray)
				{
					DeckItemVO cardVO = null;
					try
					{
						cardVO = FC.JSON.ParseObject<DeckItemVO>(card.ToString());
						// The key is the card's gid; a later card with the same gid replaces the
						// earlier one. A card that fails to parse is logged and left out.
						allCardsDictionary_[cardVO.gid] = cardVO;
					}
					catch (Exception e)
					{
						FC.Debug.LogError("card is error card id is  " + card.Value<string>("id")+e);
					}

				}
			}
			
			return allCardsDictionary_;
		}	
	}
	
	/// <summary>
	/// Returns null for a party type other than ARENA or QUEST, or when the stored deck fails to
	/// parse as an int array.
	/// </summary>
	public static int[] GetDeckIdsArray(DeckProxy.PartyType type)
	{
		int[] ids = null;
		
		switch (type)
		{
			case DeckProxy.PartyType.ARENA:
				try {
					ids = FC.JSON.ParseObject<int[]>(FC.Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("arenaDeck").ToString());
				} catch (Exception e) {
					FC.Debug.LogError(" arenaDeck parse error " + e);
				}
				break;
				
			case DeckProxy.PartyType.QUEST:
				try {
					ids = FC.JSON.ParseObject<int[]>(FC.Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("deck").ToString());
				} catch (Exception e) {
					FC.Debug.LogError(" questdeck parse error " + e);
				}
				break;
		}
		
		return ids;
	}
	
	/// <summary>
	/// Keeps deck order, but gids with no matching card, such as -1 placeholders, are skipped, so
	/// the list can be shorter than the deck. It returns null when the deck can't be read.
	/// </summary>
	public static List<DeckItemVO> GetCardsInDeck(DeckProxy.PartyType type)
	{
		List<DeckItemVO> cards = null;
		int[] deckGidArray = null;
		deckGidArray = GetDeckIdsArray(type);
				
		Dictionary<int, DeckItemVO> allCard = allCardsDictionary;
		
		// 填充
		if (deckGidArray != null && allCard != null)
		{
			cards = new List<DeckItemVO>();
			for (int i=0, count=deckGidArray.Length; i<count; ++i)
			{
				DeckItemVO deckItem = null;
				if (allCard.TryGetValue(deckGidArray[i], out deckItem))
				{
					cards.Add(deckItem);
				}
			}
		}
		
		return cards;
	}
	
	public static int GetSumByProperty(string prop, DeckProxy.PartyType type)
	{
		return GetSumByProperty(prop, GetCardsInDeck(type));
	}
	
	/// <summary>
	/// Sums a public field of DeckItemVO found by name through reflection; an unknown name or a
	/// null list gives 0.
	/// </summary>
	public static int GetSumByProperty(string prop, List<DeckItemVO> deckItems)
	{
		int prowSum = 0;
		
		System.Reflection.FieldInfo inf = typeof(DeckItemVO).GetField(prop);
		if (inf != null && deckItems != null)
		{
			foreach (var deckItem in deckItems)
			{
				if (deckItem != null)
				{
					// The field has to hold an int: the boxed value is unboxed to int, and any
					// other field type would throw here.
					int value = (int)inf.GetValue(deckItem);
					prowSum += value;
				}
			}
		}
		
		return prowSum;
	}
	
	/// <summary>
	/// Rates a deck by total HP plus ATK, adding 1000 for each evolve level above 1. The total is
	/// scaled up by 10% for each whole average star above 2, then divided by 10000. For example,
	/// stars 4, 4 and 5 average 4 by integer division, so rate is 1.2. A total of 30000 then gives
	/// rank 3.
	/// </summary>
	private static string GetDeckRankByStar(List<DeckItemVO> deckItems)
	{
		int totalStatueValue = 0;
		int totalStar = 0;
		int cardCnt = 0;
		
		float rate = 1.0f;
		
		int rank = 0;
		if (deckItems != null && deckItems.Count > 0)
		{
			foreach (var deckItem in deckItems)
			{
				if (deckItem != null)
				{
					cardCnt++;
					
					totalStar += deckItem.star;
					totalStatueValue += deckItem.HP;
					totalStatueValue += deckItem.ATK;
					
					if(deckItem.evolveLevel > 1)
					{
						totalStatueValue += (deckItem.evolveLevel - 1)*1000;
					}
				}
			}
			
			if (cardCnt > 0)
			{
				//沒評分時平均星级大於2星後每平均多1星每張總戰力+10%
				int aveStar = totalStar / cardCnt;
				if (aveStar > 2)
				{
					rate += 0.1f * (aveStar - 2);
				}
			}

			// The fraction is dropped by the cast to int. An empty or null list leaves rank at 0,
			// which GetRankByStar maps to "e".
			rank = (int)(totalStatueValue * rate / 10000.0f);
		}
		return GetRankByStar(rank);
	}
	
	/// <summary>
	/// Only QUEST and ARENA are seeded as keys. The deckItems argument is used only when no rank is
	/// cached yet; once a rank is cached, later arguments are ignored until ClearTeamRank resets
	/// it.
	/// </summary>
	public static string GetDeckRankByStar(DeckProxy.PartyType type = DeckProxy.PartyType.QUEST, List<DeckItemVO> deckItems = null)
	{
		if (teamRank == null)
		{
			teamRank = new Dictionary<DeckProxy.PartyType, string>();
			teamRank.Add(DeckProxy.PartyType.QUEST, string.Empty);
			teamRank.Add(DeckProxy.PartyType.ARENA, string.Empty);
		}
		
		if (string.IsNullOrEmpty(teamRank[type]))
		{
			if (deckItems == null)
			{
				deckItems = GetCardsInDeck(type);
			}
			teamRank[type] = GetDeckRankByStar(deckItems);
		}
		return teamRank[type];
	}
	
	/// <summary>
	/// Scans thresholds from the highest down and returns the letter of the first one lv reaches.
	/// For example, lv 3 reaches 3 and gives "c", and lv 12 gives "a". Anything below 1 also gives
	/// "e".
	/// </summary>
	private static string GetRankByStar(int lv)
	{
 		string[] rank = {"e", "d", "c", "b", "a", "s", "ss", "sss"};
		int[] values = new int[] {1, 2, 3, 5, 10, 15, 30, 40};
		for (int i=values.Length-1; i>=0; --i)
		{
			if (lv >= values[i])
			{
				return rank[i];
			}
		}
		return rank[0];
	}
	
	/// <summary>
	/// Returns the cached list itself, not a copy. A rebuild happens when update is true, or when
	/// the list is empty, so a deck with no leaders is rescanned on every call.
	/// </summary>
	public static List<DeckItemVO> GetAllLeader(DeckProxy.PartyType type, bool update = false)
	{
		if (teamAllLeaders == null)
		{
			teamAllLeaders = new Dictionary<DeckProxy.PartyType, List<DeckItemVO>>();
			teamAllLeaders.Add(DeckProxy.PartyType.QUEST, new List<DeckItemVO>());
			teamAllLeaders.Add(DeckProxy.PartyType.ARENA, new List<DeckItemVO>());
		}
		
		if (update || teamAllLeaders[type].Count <= 0)
		{
			teamAllLeaders[type].Clear();
			int[] deckGidArray = GetDeckIdsArray(type);
			
			// 卡片
			Dictionary<int, DeckItemVO> allCard = allCardsDictionary;
			
			if (deckGidArray != null && allCard != null)
			{
				// The deck is read in groups of four, and the loop reads indices i to i+3, so the
				// array length must be a multiple of four.
				for (int i=0, count=deckGidArray.Length; i<count; i+=4)
				{
					int head = -1;
					// The leader is the first entry in the group that is not -1. For example, [-1,
					// 12, 7, -1] gives 12. An all -1 group adds nothing.
					for (int j=0; j<4; j++)
					{
						head = deckGidArray[i+j];
						if (head != -1)
						{
							break;
						}
					}
					if (head != -1)
					{
						DeckItemVO deckItem = null;
						if (allCard.TryGetValue(head, out deckItem))
						{
							teamAllLeaders[type].Add(deckItem);
						}
					}
				}
			}
		}
		return teamAllLeaders[type];
	}
	
	/// <summary>
	/// Returns false when the level's card limit is 0, which avoids dividing by zero below.
	/// </summary>
	public static bool CardsPositionFull()
	{
        bool bFull = false;
		
		int nCurLevelMaxCardNum = GDSUtil.GetCurLevelMaxCardNum();
		
		if(nCurLevelMaxCardNum == 0)
		{
			return bFull;
		}
		
		// Integer division makes this true exactly when currCardCount reaches the limit. For
		// example, 50/50 gives 1 and 49/50 gives 0.
		if(PlayerInfoUtil.currCardCount/nCurLevelMaxCardNum >= 1)
		{
			bFull = true;
		}
		
		return bFull;
    }
	
	/// <summary>
	/// Reads the stored cost for the chosen deck. Other party types, or a read error, give 0.
	/// </summary>
	public static int GetTeamBattleCost(DeckProxy.PartyType type)
	{
		int cost = 0;
		switch (type)
		{
		case DeckProxy.PartyType.ARENA:
			try{
				cost = (FC.Facade.Instance.dataStoreManager.GetDataStore("deck") as FC.DS.DataStoreJson).GetValue<int>("arenaDeckCost");
			}
			catch (Exception e){
				FC.Debug.LogError(" arenaDeckCost parse error " + e);
			}
			break;
		case DeckProxy.PartyType.QUEST:
			try{
				cost = (FC.Facade.Instance.dataStoreManager.GetDataStore("deck") as FC.DS.DataStoreJson).GetValue<int>("questDeckCost");
			}
			catch (Exception e){
				FC.Debug.LogError(" questDeckCost parse error " + e);
			}
			break;
		}
		return cost;
	}
	
	/// <summary>
	/// Dropping both dictionaries makes the next rank or leader call recreate and reseed them.
	/// </summary>
	public static void ClearData()
	{
		teamRank = null;
		teamAllLeaders = null;
	}
	
	public static void ClearData(DeckProxy.PartyType type)
	{
		ClearTeamRank(type);
		ClearTeamAllLeaders(type);
	}
	
	/// <summary>
	/// Resetting to an empty string makes the next GetDeckRankByStar call recompute the rank.
	/// </summary>
	public static void ClearTeamRank(DeckProxy.PartyType type)
	{
		if (teamRank != null && !string.IsNullOrEmpty(teamRank[type]))
		{
			teamRank[type] = string.Empty;
		}
	}
	
	public static void ClearTeamAllLeaders(DeckProxy.PartyType type)
	{
		if (teamAllLeaders != null && teamAllLeaders[type] != null)
		{
			teamAllLeaders[type].Clear();
		}
	}
	
	/// <summary>
	/// Reads the same deck arrays as GetDeckIdsArray, but parses the gids as strings.
	/// </summary>
	public static string[] GetTeamGidArray(DeckProxy.PartyType type)
	{
		string[] gid = null;
		try {
			switch (type)
			{
				case DeckProxy.PartyType.ARENA:
					gid =  FC.JSON.ParseObject<string[]>(FC.Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("arenaDeck").ToString());
					break;
				case DeckProxy.PartyType.QUEST:
					gid =  FC.JSON.ParseObject<string[]>(FC.Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("deck").ToString());
					break;
			}
		}catch (Exception e) {
			FC.Debug.Log("deck parse is error " + e);
		}
		return gid;
	}
	
	public static bool InAnyDeck(int cardGid)
	{
		return InDeck(DeckProxy.PartyType.ARENA, cardGid) || InDeck(DeckProxy.PartyType.QUEST, cardGid);
	}
	
	/// <summary>
	/// Compares the text of each stored entry with the gid's text. A missing store, an unknown
	/// party type or a parse error is logged and gives false.
	/// </summary>
	public static bool InDeck(DeckProxy.PartyType type, int cardGid)
	{
		try {
			
			FC.DS.DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("deck");
			JArray jarray = null;
			switch (type)
			{
				case DeckProxy.PartyType.ARENA:
					jarray = ds.GetValue("arenaDeck") as JArray;
					break;
				case DeckProxy.PartyType.QUEST:
					jarray = ds.GetValue("deck") as JArray;
					break;
			}
			
			foreach (JToken id in jarray)
			{
				if (id.Value<string>().Equals(cardGid.ToString()))
				{
					return true;
				}
			}
		}catch (Exception e) {
			FC.Debug.Log("deck parse is error " + e);
		}
		
		return false;
	}
}
