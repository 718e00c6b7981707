/*
 * Acts as a lazily created singleton that holds the player's card collection and the current team
 * table for one party type, and derives team stats, buffs and costs from them. InitData loads the
 * saved profiles, works out from the player level how many squads are unlocked, counts evolvable
 * cards by baseId and builds a 3-by-4 DeckTableData from gid strings; most other methods read that
 * table. UseProfile copies a saved option into the table and UpdateProfile copies the table back
 * out. SaveCurDeck checks cost and leader, then fills a request with the deck and the serialized
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using FC;
using UnityEngine;

public class DeckProxy {

    public enum PartyType {
        QUEST,
        ARENA,
        MAX,
    }

	public enum SaveDeckInfo {
		Error = -1,
		NothingChange,
		Suc,
		CostLess,
	}

    private PartyType partyType;
    private static DeckProxy instance = null;
    /// <summary>
    /// Keyed by the ids that deck arrays store as strings; InitData assigns
    /// PartyUtil.allCardsDictionary here, so this field refers to that same dictionary object.
    /// </summary>
    private Dictionary<int, DeckItemVO> cardMap = new Dictionary<int, DeckItemVO>();
    /// <summary>
    /// 用来记录 同一个id可以进化的卡牌 ， key 是 ID，value 是个数
    /// </summary>
    private Dictionary<int, int> cardBaseIdMap = new Dictionary<int, int>();
	/// <summary>
	/// 0-based index of the highest unlocked squad column; locking, IsFull and the buff checks
	/// compare against it.
	/// </summary>
	private int maxSquadIndex = 0;

	private DeckTableData deckTableData = null;

    private DeckProxy()
    {
        
    }

    /// <summary>
    /// The first call creates the instance and initializes it for QUEST; later calls return the
    /// same object, so ARENA needs an explicit InitData call.
    /// </summary>
    public static DeckProxy GetInstance()
    {
        if (instance == null)
        {
            instance = new DeckProxy();
            instance.InitData(PartyType.QUEST);
        }

        return instance;
    }

    public void InitData(PartyType type = PartyType.QUEST)
    {
        partyType = type;
        InitDeckProfile();
		cardMap.Clear();
        cardBaseIdMap.Clear();
		CaculateUnlock(GDSUtil.gds_GetUnlockLevel());
		
		cardMap = PartyUtil.allCardsDictionary;
        // Each evolvable card adds 1 under its baseId, so a count of 2 or more means at least two
        // evolvable cards share that base, which GetEvolveCards requires.
        foreach (var item in cardMap)
        {
            if (item.Value.canEvolve)
            {
                AddBaseIdFlag(item.Value.baseId, 1);
            }
        }

		InitTableData(PartyUtil.GetTeamGidArray(partyType));
    }
	public int GetMaxSquadIndex()
	{
		return maxSquadIndex;
	}

	/// <summary>
	/// Counts the thresholds the player level reaches in order, stopping at the first one it
	/// misses, and keeps count - 1. E.g. thresholds [1, 10, 20] at level 15 give 2 matches and
	/// maxSquadIndex 1.
	/// </summary>
	void CaculateUnlock(int[] levels)
	{
		
		try {
			maxSquadIndex = -1;
			int curLevel = PlayerInfoUtil.level;
			
			foreach (var level in levels) {
				if (curLevel >= level) {
					maxSquadIndex ++;
				}else {
					break;
				}
			}
		} catch (Exception e) {
			FC.Debug.Log("  " + e);
		}
		
		// Reaching no threshold, or an exception, leaves -1; the clamp turns that into 0, so the
		// first squad is always treated as unlocked.
		maxSquadIndex = Mathf.Max(0, maxSquadIndex);
		
		
	}


    /// <summary>
    /// Loads a saved option into the table; temporary slots are skipped, and a missing deck becomes
    /// 12 "-1" entries, meaning empty cells. An out-of-range index throws and is only logged.
    /// </summary>
    public void UseProfile(int idx)
    {
        try {
			DeckProfileOption deckOption = deckProfile.profile.options[idx];
			if (deckOption == null) {
				return;
			}
			if (deckOption.isTemp) {
                return;
            }


            if (deckOption.deck == null)
            {
                deckOption.deck = new string[]  { "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1" };
            }
            InitTableData(deckOption.deck);
            PartyUtil.ClearData(partyType);
           
        }
        catch (Exception e)
        {
            FC.Debug.Log(" deck profile parse error " + e);
            
        }
    }

    /// <summary>
    /// Writes the current table's gids, rank, HP, ATK and cost into a permanent option; heroImg
    /// becomes the first leader PartyUtil reports, or null when there is none.
    /// </summary>
    public void UpdateProfile(int idx)
    {
        try { 
            
            DeckProfileOption deckOption = deckProfile.profile.options[idx];
            if (deckOption == null)
            {
               
                return;
            }
            if (deckOption.isTemp)
            {
                return;
            }

			deckOption.deck = deckTableData.ToStrArray();
			deckOption.rank = PartyUtil.GetDeckRankByStar(partyType, GetCurTeam());
			deckOption.totalHP = PartyUtil.GetSumByProperty("HP",GetCurTeam());
			deckOption.totalATK = PartyUtil.GetSumByProperty("ATK",GetCurTeam());
			deckOption.totalCost = CaculateTotalCost();
			deckOption.heroImg = null;
			List<DeckItemVO> leaders = PartyUtil.GetAllLeader(partyType, false);
			if (leaders != null && leaders.Count > 0) {
				deckOption.heroImg = leaders[0];
			}

        }
        catch (Exception e)
        {
            FC.Debug.Log("  " + e);

        }
    }

    /// <summary>
    /// True when some permanent option holds exactly the current table's gids; any exception, such
    /// as a null profile, yields false.
    /// </summary>
    public bool IsDeckSaved()
    {
        bool result = false;
        try
        {
            foreach (var item in deckProfile.profile.options)
            {
                if (item == null)
                {
                    continue;
                }
                if (!item.isTemp && item.SameWithDeck())
                {
                    result = true;
                    break;
                }
            }
        }
        catch (Exception)
        {
            
        }

        return result;
    }

   

    /// <summary>
    /// Adds addNum to an existing count; a new key is created only when addNum is not negative, so
    /// a negative delta for an unseen baseId is ignored.
    /// </summary>
    private void AddBaseIdFlag(int baseId, int addNum)
    {
        if (cardBaseIdMap.ContainsKey(baseId))
        {
            cardBaseIdMap[baseId] += addNum;
        }else if(addNum >= 0)
        {
            cardBaseIdMap[baseId] = addNum;
        }

    }

    private DeckItemVO GetBestCardByStar(List<DeckItemVO> cards, int star)
    {
        int maxCost = -1;
        DeckItemVO result = null;
        foreach (var item in cards)
        {
            if (item.star == star && item.cost > maxCost)
            {
                result = item;
            }
        }

        return result;
    }

    /// <summary>
    /// 取队伍
    /// </summary>
    public List<DeckItemVO> GetCardInSquad(int index)
    {
        List<DeckItemVO> result = new List<DeckItemVO>();
        if (deckTableData != null && deckTableData.tableData != null)
        {
			if (index < 0 || index >= deckTableData.tableData.Count) {
				return result;
			}
            var column = deckTableData.tableData[index];

            foreach (var item in column.itemDatas)
            {
                if (item.cardData != null)
                {
                    result.Add(item.cardData);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// With maxSquadIndex 1, squads 0 and 1 are open and squad 2 is locked.
    /// </summary>
    public bool IsSquadLocked(int index)
    {
        return index > maxSquadIndex;
    }

    /// <summary>
    /// Returns the configured unlock level for idx, or 0 when the array is missing or idx falls
    /// outside it.
    /// </summary>
    public int GetUnlockLevel(int idx) {
        int[] unlocks = GDSUtil.gds_GetUnlockLevel();
        if (unlocks != null && unlocks.Length > idx && idx >= 0) {
            return unlocks[idx];
        }
        return 0;
    }

    /// <summary>
    /// Lists owned cards not yet placed in the table; in QUEST, boss cards are left out as well.
    /// With no table the list is empty.
    /// </summary>
    public List<DeckItemVO> GetCardsNotInCurDeck()
    {
        List<DeckItemVO> result = new List<DeckItemVO>();
        if (deckTableData != null)
        {
            foreach (var item in cardMap)
            {

                if (!deckTableData.InTable(item.Key))
                {
                    // boss卡只能出现在boss席位
                    if (partyType == PartyType.QUEST && item.Value != null && item.Value.IsBossCard())
                    {
                        continue;
                    }
                    result.Add(item.Value);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Only evolvable cards whose baseId has at least two evolvable entries qualify. With vo, a
    /// card is listed when it can be fed into vo; without vo, a card is listed when the config has
    /// a next evolution for its id and, in the second pass, another listed card can be fed into it.
    /// </summary>
    public List<DeckItemVO> GetEvolveCards(DeckItemVO vo)
    {
        List<DeckItemVO> cards = new List<DeckItemVO>();

        foreach(var kvp in cardMap)
        {
            DeckItemVO card = kvp.Value;

            if (!card.canEvolve)
            {
                continue;
            }
                

            if (!cardBaseIdMap.ContainsKey(card.baseId) || cardBaseIdMap[card.baseId] < 2)
            {
                continue;
            }

            /// 如果没有传入卡牌，需要所有卡牌都列出来
            /// 如果传入了被进化的卡牌，查看其 异父异母卡牌，如果没有异父异母卡牌，不显示
            /// 
            if (vo == null && GDSUtil.gds_GetNextEvolveCard("" + card.id) != null
                || (vo != null && canCardSEvolve(vo, card)))
            {
                cards.Add(card);
            }

        }

        if (vo == null)
        {
            /// 如果当前没有挑选卡牌，需要过滤掉没有可进化异父异母的卡牌
            List<DeckItemVO> cardsList = new List<DeckItemVO>();
            // Each card is kept once, at the first other card that can be fed into it; cards with
            // no such partner are dropped.
            for (int i = 0; i < cards.Count; i++)
            {
                DeckItemVO far = cards[i];
                for (int j = 0; j < cards.Count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }

                    DeckItemVO mom = cards[j];

                    if (canCardSEvolve(far, mom))
                    {
                        cardsList.Add(far);
                        break;
                    }
                }
            }
            cards = cardsList;
        }


        return cards;
    }

    /// <summary>
    /// The partner must be a different gid with the same baseId, at or below far's evolve level,
    /// and in no deck; e.g. far at level 2 accepts mom at 1 or 2 but not 3.
    /// </summary>
    private bool canCardSEvolve(DeckItemVO far, DeckItemVO mom)
    {
        return far.gid != mom.gid && far.baseId == mom.baseId && far.evolveLevel >= mom.evolveLevel && !PartyUtil.InAnyDeck(mom.gid);
    }

    public List<ComboItemVO> CaculateSquadCombo(int index)
    {
        List<DeckItemVO> cardList = GetCardInSquad(index);
        return GDSUtil.CaculateCombos(cardList);
    }

    /// <summary>
    /// Reads a public field by name through reflection and returns its highest value across the
    /// table; an unknown name or an empty table gives -1. The field must be an int, because the
    /// value is unboxed with an int cast.
    /// </summary>
    public int GetMaxByProperty(string prop = "star")
    {
        int result = -1;
        FieldInfo field = typeof(DeckItemVO).GetField(prop);
        if (field != null)
        {
            List<DeckItemVO> cardList = this.deckTableData.GetItemList();
            foreach (DeckItemVO card in cardList)
            {
                if (card == null)
                {
                    continue;
                }
                result = Mathf.Max(result, (int)field.GetValue(card));
            }
        }
        return result;
    }

    /// <param name="prop"></param>
    /// <param name="condition">condition对应的值</param>
    /// <returns></returns>
    private List<int> GetCountByProperty(List<DeckItemVO> cards, string propertyName, string condition)
    {
        List<int> ids = new List<int>();
        string[] conditions = condition.Split('_');
        if (conditions.Length != 2)
        {
            return ids;
        }
        int valueCondition = -1;
        int CountCondition = 10000;

        int.TryParse(conditions[0], out valueCondition);
        int.TryParse(conditions[1], out CountCondition);

        foreach (DeckItemVO card in cards)
        {
            if (card == null)
            {
                continue;
            }

            int value = -2;
            if (propertyName == "clan")
            {
                value = card.clan;
            }
            else if (propertyName == "gender")
            {
                value = card.gender;
            }


            if (valueCondition == value)
            {

                ids.Add(card.id);
            }

        }

        if (ids.Count < CountCondition)
        {
            ids.Clear();
        }

        return ids;
    }

    /// <summary>
    /// Returns the clan shared by every card in the squad, or -1 when two cards differ or the squad
    /// has no cards.
    /// </summary>
    public int GetSquadClan(int squadIndex)
    {
        List<DeckItemVO> cards = deckTableData.GetSquadDeckItemVoDatas(squadIndex);
        int clan = -1;
        foreach (DeckItemVO card in cards)
        {
            if (card == null)
            {
                continue;
            }
            if (clan == -1)
            {
                clan = card.clan;
            }
            if (card.clan != clan)
            {
                return -1;
            }
        }
        return clan;
    }
    /// <summary>
    /// Returns the clan of the column's leader, or -1 with no table or no leader; squadIndex is
    /// expected to be non-negative.
    /// </summary>
    public int GetSquadFlag(int squadIndex)
    {
        int result = -1;

        if (this.deckTableData != null && squadIndex < this.deckTableData.tableData.Count)
        {
            DeckColumnData column = this.deckTableData.tableData[squadIndex];
            DeckItemVO leader = column.GetColumnLeader();
            if (leader != null)
            {
                result = leader.clan;
            }
        }

        return result;
    }

    /// <summary>
    /// Score = sum of HP + ATK plus 1000 per evolve level above 1, times 1 + 0.1 per point of
    /// integer average star above 2, divided by 10000. E.g. power 70000 with stars 4 and 5: average
    /// 9/2 = 4, rate 1.2, 70000 * 1.2 / 10000 = 8, which maps to rank 3.
    /// </summary>
    public int GetSquadRankByStar(int squadIndex)
    {
        int hp = 0;
        int sumStar = 0;
        int num = 0;
        // 高星卡加成
        float extraRate = 1;
        List<DeckItemVO> cards = deckTableData.GetSquadDeckItemVoDatas(squadIndex);
        foreach (DeckItemVO card in cards)
        {
            if (card == null)
            {
                continue;
            }
            num ++;
            sumStar += card.star;
            hp += card.HP;
            hp += card.ATK;

            /// 超进化卡牌特殊加权
            if (card.evolveLevel > 1)
            {
                hp += (card.evolveLevel - 1) * 1000;
            }
        }
        if (num != 0)
        {
            int avgStar = sumStar / num;
            if (avgStar > 2)
            {
                extraRate = extraRate + 0.1f * (avgStar - 2);
            }

        }
        int final = (int)(hp * extraRate / 10000);
        return GetSquadRankLevelByStar(final);

    }
    /// <summary>
    /// Returns the key at the index of the highest threshold in vs that lv reaches, or -1 below 1;
    /// e.g. lv 12 reaches 10 at index 4 and returns 4. Since vs has eight entries, only keys 0 to 7
    /// can come back.
    /// </summary>
    public int GetSquadRankLevelByStar(int lv)
    {
        int[] ks = new int[]{
            0,
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9
        };
        int[] vs = new int[]{
            1,
            2,
            3,
            5,
            10,
            15,
            30,
            40
        };

        for (int i = vs.Length - 1; i >= 0; i--)
        {
            if (lv >= vs[i])
            {
                return ks[i];
            }
        }
        return -1;
       
       
    }

    /// <summary>
    /// Returns the value paired with the last key in kList that key reaches, or 0 when none is
    /// reached or the lengths differ; e.g. key 7 with kList [0, 5, 10] and vList [1, 2, 3] returns
    /// 2.
    /// </summary>
    private int GetBestValue(int key, int[] kList, int[] vList)
    {
         int tempI = -1;
        if (kList.Length != vList.Length)
        {
            return 0;
        }

        for (int i = 0; i < kList.Length; i++)
        {
            if (key >= kList[i])
            {
                tempI = i;
            }
        }
        return tempI < 0 ? 0 : vList[tempI];
    }


    

    /// <summary>
    /// 根据队伍的星级 加成
    /// </summary>
    public SkillVO CaculateSkillByStar()
    {
        int[] keys = new int[] { 
            1,
            2,
            3,
            4,
            5,
            6
        };
        // The key has the form "<threshold>_all", e.g. "3_all" when the lowest star in a full team
        // is 3.
        string effcetsKey = GetConfigByProp("star",keys);

        return GDSUtil.GetTeamBuffWithCfg("switchStar", effcetsKey);
    }

    /// <summary>
    ///  根据队伍等级 加成
    /// </summary>
    public SkillVO CaculateSkillByLevel()
    {
        int[] keys = new int[] { 1,2,5,10,15,20,30,40,50,60,70 };

        string effcetsKey = GetConfigByProp("level", keys);

        return GDSUtil.GetTeamBuffWithCfg("switchCardLevel", effcetsKey);
    }
    /// <summary>
    /// 根据队伍进化 加成
    /// </summary>
    public SkillVO CaculateSkillByEvolveLevel()
    {
        int[] keys = new int[] { 1, 2, 3, 4  };

        string effcetsKey = GetConfigByProp("evolveLevel", keys);

        return GDSUtil.GetTeamBuffWithCfg("switchEvolveLevel", effcetsKey);
    }
    /// <summary>
    /// 根据队伍的总hp 加成
    /// </summary>
    public SkillVO CaculateSkillByHp()
    {
        int[] keys = new int[] {0, 10000, 20000, 50000, 100000, 150000  };

        string effcetsKey = GetConfigBySum("HP", keys);

        return GDSUtil.GetTeamBuffWithCfg("switchHPNum", effcetsKey);
    }
    /// <summary>
    /// 根据队伍的总atk 加成
    /// </summary>
    public SkillVO CaculateSkillByATK()
    {
        int[] keys = new int[] { 0, 3000, 6000, 15000, 30000, 45000 };
        string effcetsKey = GetConfigBySum("ATK", keys);

        return GDSUtil.GetTeamBuffWithCfg("switchATKNum", effcetsKey);
    }
    /// <summary>
    /// 队伍全满(中间有空位也不行)
    /// </summary>
    public SkillVO CaculateSkillByTeamFull()
    {
        // The key is the count of full columns as text, e.g. "2"; a negative count becomes "0".
        int num = GetFullColumnNum();
        if (num < 0)
        {
            num = 0;
        }
        string effcetsKey = num.ToString();

        return GDSUtil.GetTeamBuffWithCfg("switchFull", effcetsKey);
    }

	/// <summary>
	/// 获取满队列数
	/// </summary>
	public int GetFullColumnNum()
	{
		int num = 0;
        if (this.deckTableData != null)
        {
            num = this.deckTableData.GetFullColumnNum();
        }
        return num;


	}

	public DeckTableData GetDeckTableData() {
		return deckTableData;
	}

	public void InitTableData(string[] deckIds)
	{
		string[] deckGids = new string[] {
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1",
			"-1"
		};

		// The ids are copied over a 12-slot array of "-1", so a shorter array leaves the remaining
		// cells empty; CopyTo throws when deckIds has more than 12 entries.
		deckIds.CopyTo(deckGids, 0);

        deckTableData = new DeckTableData();

        // Cell j of column i reads entry i * 4 + j, so column 1, cell 2 uses index 6. Ids that
        // fail to parse become 0, ids missing from cardMap give null, and null is still passed on
        // so each cell keeps its position.
        for (int i = 0; i < 3; i++)
        {
					DeckColumnData column = deckTableData.tableData[i];

					if(column != null)
					{
	            		for(int j=0; j<4; j++)
						{
							DeckItemVO cardData = null;
							int cardId = -1;
							int.TryParse(deckGids[i * 4 + j], out cardId);
							cardMap.TryGetValue(cardId, out cardData);
							column.AddItem(cardData, i);
							deckTableData.AddItemToList(cardData);
						}
					}
        }
	}

    /// <summary>
    /// 计算队伍的cost
    /// </summary>
    public int CaculateTotalCost()
    {
        int cost = PartyUtil.GetSumByProperty("cost", GetCurTeam());
        int skillCost = 0;

        SkillVO skillT = CaculateSkillByTeamFull();
        if (skillT != null)
        {
            GDS_SkillEffect effect = GDSUtil.getSkillEffect(skillT.effects);
            if (effect != null)
            {
                int.TryParse(effect.BPCost, out skillCost);
            }
        }
        cost -= skillCost;
        cost = Mathf.Max(cost, 0);

        return cost;
        
    }

    /// <summary>
    /// Returns the largest threshold the team total reaches as text, falling back to values[0]
    /// below it; e.g. HP 60000 with the HP thresholds gives "50000".
    /// </summary>
    private string GetConfigBySum(string name, int[] values)
    {
        int sum = PartyUtil.GetSumByProperty(name, GetCurTeam());

        int i = values.Length - 1;
        for (; i >= 0; i--)
        {
            if (sum >= values[i])
            {
                break;
            }
        }
        return i < 0 ? values[0].ToString() : values[i].ToString();
    }

    /// <summary>
    /// Only when every unlocked column is full does the team's lowest value of the field choose a
    /// threshold; otherwise, or below every threshold, the first key is used.
    /// </summary>
    private string GetConfigByProp(string name, int[] values)
    {
        int num = GetFullColumnNum();
        //中间有空位也不行
        if (num == maxSquadIndex + 1)
        {
            int star = GetMinByProp(name);

            for (int i = values.Length - 1; i >= 0; i--)
            {
                if (star >= values[i])
                {
                    return values[i] + "_all";
                }
            }
        }

        return values[0] + "_all";
    }
    /// <summary>
    /// 获取当前队伍最小值
    /// </summary>
    /// <param name="prop"></param>
    /// <returns></returns>
    public int GetMinByProp(string prop)
    {
        List<DeckItemVO> cards = deckTableData.GetItemList();
        FieldInfo field = typeof(DeckItemVO).GetField(prop);

        if (field == null)
        {
            return 0;
        }

        int min = int.MaxValue;

        foreach (DeckItemVO card in cards)
        {
            if (card == null)
            {
                continue;
            }
            int value =  (int)field.GetValue(card);

            min = Mathf.Min(min, value);

        }

        // No cards leaves int.MaxValue, which becomes 0, the same result as an unknown field name.
        min = (min == int.MaxValue ? 0 : min);

        return min;
    }

    /// <summary>
    /// Matches on baseId, so a different copy of the same card counts as a duplicate.
    /// </summary>
    public bool IsDuplicated(int cardBaseId)
    {
        List<DeckItemVO> cards = deckTableData.GetItemList();

        foreach (DeckItemVO card in cards)
        {
            if (card != null && card.baseId == cardBaseId)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Full means the count of full columns equals the number of unlocked squads, maxSquadIndex +
	/// 1.
	/// </summary>
	public bool IsFull()
	{
		return GetFullColumnNum() == maxSquadIndex + 1;
	}

    public string SerializeProfile()
    {
      
        if (deckProfile != null)
        {
            return deckProfile.SerializeProfile();
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Compares position by position over the table's length, so the saved array from PartyUtil
    /// must be at least that long.
    /// </summary>
    private bool CurDeckChanged()
    {
        string[] deckGids = PartyUtil.GetTeamGidArray(partyType);
        string[] curDeckIds =  deckTableData.ToStrArray();

        for (int i = 0, len = curDeckIds.Length; i < len; i++)
        {
            if (curDeckIds[i] != deckGids[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 进行保存队伍 的模型操作
    /// </summary>
    public SaveDeckInfo SaveCurDeck(FC.Net.Request saveDeck)
    {
        if (CaculateTotalCost() > PlayerInfoUtil.maxBP)
        {
            return SaveDeckInfo.CostLess;
        }
        if (deckTableData == null || !deckTableData.HaveTeamLeader())
        {
            return SaveDeckInfo.Error;
        }

        string deckStr = deckTableData.ToStr();

        saveDeck.AddData("partyType", (int)partyType);
        saveDeck.AddData("deck", deckStr);
        
        try {
            // This strips temporary slots from the live profile, so they stay absent until Check
            // runs again.
            string profileStr = SerializeProfile();

            if (!CurDeckChanged() && !CurOptionsChanges(profileStr))
            {
                return SaveDeckInfo.NothingChange;
            }
            saveDeck.AddData("profile", profileStr);
            FC.Debug.Log("profile  " + profileStr);
        }
        catch (Exception e)
        {
            FC.Debug.Log("profile  SerializeObject  fail" + e);
            return SaveDeckInfo.Error;
        }

        return SaveDeckInfo.Suc;
    }

    /// <summary>
    /// Parses the stored wrapper for this party type and treats any difference from its profileStr
    /// as a change.
    /// </summary>
    private bool CurOptionsChanges(string profileStr)
    {
        DeckProfileVO deckOption = null;
        switch (partyType)
        {
            case PartyType.QUEST:
                deckOption =
               JSON.ParseObject<DeckProfileVO>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("profileObj").ToString());
                break;
            case PartyType.ARENA:
                //active, [int] deckIndex 当前使用哪一组；profileObj;dict 序列化 profile 玩家队伍 map 
                deckOption =
               JSON.ParseObject<DeckProfileVO>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("arenaProfileObj").ToString());
                break;
            default:
                break;
        }
        if (profileStr.Equals(deckOption.profileStr))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 从小到大排序 + 先按prop1排序，
    /// 若prop1相同再比较gid
    /// </summary>
    /// <param name="elements"></param>
    /// <param name="prop1"></param>
    public void TwiceSort2(List<DeckItemVO> elements, string prop1, bool desc1)
    {
        FieldInfo f1 = typeof(DeckItemVO).GetField(prop1, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        FieldInfo f3 = typeof(DeckItemVO).GetField("gid");


        elements.Sort((d1, d2) =>
        {
            DeckItemVO o1 = d1;
            DeckItemVO o2 = d2;


            // prop1
            int v11 = (int)f1.GetValue(o1);
            int v12 = (int)f1.GetValue(o2);

            int r1 = v11.CompareTo(v12);
            if (r1 != 0)
            {
                return desc1 ? -r1 : r1;
            }

            // gid

            int v31 = (int)f3.GetValue(o1);
            int v32 = (int)f3.GetValue(o2);

            return v31.CompareTo(v32);
        });
    }

    public PartyType GetCurPartyType()
    {
        return this.partyType;
    }
	//利用本类存储 玩家的队伍 
	public DeckProfileVO deckProfile;


	/// <summary>
	/// Returns the table's flat card list, or null when no table has been built yet.
	/// </summary>
	public List<DeckItemVO> GetCurTeam() {
		if (deckTableData != null) {
			return deckTableData.GetItemList();
		}
		return null;
	}

	public bool BaseIdInTable(int baseId) {
		if (deckTableData != null) {
			return deckTableData.BaseIdInTable(baseId);
		}
		return false;
	}
    /// <summary>
    /// Reads the stored wrapper for the current party type from the "deck" data store, then runs
    /// Parse and Check so that it holds its permanent slots and one temporary slot; errors are
    /// logged and not rethrown.
    /// </summary>
    public void InitDeckProfile()
    {
        try
        {
            switch (partyType)
            {
                case PartyType.QUEST:
                    //active, [int] deckIndex 当前使用哪一组；profileObj;dict 序列化 profile 玩家队伍 map 
                    deckProfile =
                   JSON.ParseObject<DeckProfileVO>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("profileObj").ToString());
                    break;
                case PartyType.ARENA:
                    //active, [int] deckIndex 当前使用哪一组；profileObj;dict 序列化 profile 玩家队伍 map 
                    deckProfile =
                   JSON.ParseObject<DeckProfileVO>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("arenaProfileObj").ToString());
                    break;
                default:
                    break;
            }

            if (deckProfile != null)
            {
                deckProfile.Parse();
                deckProfile.Check();
            }

        }
        catch (Exception e)
        {
            FC.Debug.Log(" deck parse error " + e);

        }
    }
}
