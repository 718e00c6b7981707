/*
 * Reads game design data from the "gds" JSON data store and turns it into card definitions,
 * player-level unlocks, enhance and evolve costs, enhance previews, skills and combo lists. Most
 * lookups go to the store afresh on each call; only the parsed GDSVO, the squad unlock levels and
 * the highest squad count are cached, and ClearData drops those three. The enhance preview chains
 * several helpers: feeder exp comes from the rare, evolveLevel, specialEnhance and grow tables,
 * then exp is turned into levels and HP/ATK are recomputed. The file also declares plain data
 * classes for deserialized config and server replies. It adds GlobalInfoUtil, which reads the
 * "globalinfo" store and formats second counts as hour, minute and second text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Newtonsoft.Json.Linq;
using FC.DS;

public static class GDSUtil
{
    /// <summary>
    /// Cached parse of the whole gds object. It stays null while the store is missing or the parse
    /// fails, so the next read of gdsVO tries again. ClearData resets it.
    /// </summary>
    static GDSVO gdsVO_;
    public static GDSVO gdsVO {
        get
        {
            if (gdsVO_ == null)
            {
                try
                {
                    if (gdsObject != null)
                    {
                        // The object is serialized back to text and parsed by FC.JSON, so only
                        // members declared on GDSVO are filled.
                        gdsVO_ = FC.JSON.ParseObject<GDSVO>(gdsObject.ToString());
                    }
                }
                catch (Exception e)
                {
                    // A parse failure is logged and not rethrown, so callers get null.
                    FC.Debug.LogError(" gds parse error \n" + e.ToString());
                }
            }
            return gdsVO_;
        }
    }



    /// <summary>
    /// Fetched from the facade on every access. The "as" cast gives null when the store is absent
    /// or is not a DataStoreJson.
    /// </summary>
    public static DataStoreJson gdsDS
    {
        get
        {
            return FC.Facade.Instance.dataStoreManager.GetDataStore("gds") as DataStoreJson;
        }
    }

    public static JObject gdsObject
    {
        get
        {
            if (gdsDS != null)
            {
                // The "as JObject" cast yields null if the stored value is not a JSON object, and
                // every lookup below then returns its empty result.
                return gdsDS.GetValue(string.Empty) as JObject;
            }
            return null;
        }
    }

    #region helper
    /// <summary>
    /// Uses the raw card token from GetGdsCardJObject and deserializes it. When the id is unknown
    /// the token is null, ToString throws inside the try, the exception is logged, and null is
    /// returned.
    /// </summary>
    public static GDS_CardVO GetGdsCard(object id)
    {
        GDS_CardVO card = null;
        JToken cardJObj = GetGdsCardJObject(id);
        try
        {
            card = FC.JSON.ParseObject<GDS_CardVO>(cardJObj.ToString());
        }
        catch (Exception e)
        {
            FC.Debug.LogError(" gds card convert error ; card id is  " + id + e);
        }
        return card;
    }

    /// <summary>
    /// Returns the row of the "card" table keyed by key.ToString(). It returns null when the store,
    /// the table or the row is missing, or when the id text is empty. Only a missing row logs an
    /// error.
    /// </summary>
    public static JToken GetGdsCardJObject(object key)
    {
        if (gdsObject == null)
        {
            return null;
        }
        JToken token = null;
        gdsObject.TryGetValue("card", out token);

        if (token == null)
        {
            return null;
        }
        string id = key.ToString();
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        // SelectToken treats the id as a JSON path, while the indexer on the next line reads the
        // property directly. For plain numeric ids such as "1001" both reach the same row.
        if (token.SelectToken(id) != null)
        {
            return token[id];
        }
        FC.Debug.LogError(" gds don't contain the card ; card id is  " + id);
        return null;
    }

    /// <summary>
    /// Cache for gds_GetUnlockLevel, indexed by squad count minus one. It is filled on first call
    /// and kept until ClearData.
    /// </summary>
    static int[] unlockLevel;
    /// <summary>
    /// Gives, for each squad count from 1 to maxSquadIndex, the lowest player level whose
    /// playerLevel row grants that count. Example: rows (level 1, maxSquad 1), (level 5, maxSquad
    /// 2) and (level 9, maxSquad 2) give [1, 5].
    /// </summary>
    public static int[] gds_GetUnlockLevel()
    {
        if (unlockLevel == null)
        {
            int maxSquad = maxSquadIndex;
            // The array is stored before the table check, so when playerLevel is missing a
            // zero-filled array is cached and returned until ClearData.
            unlockLevel = new int[maxSquad];
            JToken token = null;
            if (gdsObject != null)
            {
                gdsObject.TryGetValue("playerLevel", out token);
            }

            if (token == null)
            {
                return unlockLevel;
            }
            for (int i = 0; i < maxSquad; i++)
            {
                // int.MaxValue marks squad counts that no row grants, so such a count never
                // unlocks at any real level.
                unlockLevel[i] = int.MaxValue;
            }

            foreach (var item in token)
            {
                // Expects playerLevel to be an object whose property values are row objects.
                // Enumerating each property yields its single value, which is cast to JObject
                // here.
                foreach (JObject sub_item in item)
                {
                    int index = sub_item.Value<int>("maxSquad");
                    int level = sub_item.Value<int>("level");
                    // Using <= keeps the minimum level across all rows that grant the same squad
                    // count.
                    if (level <= unlockLevel[index - 1])
                    {
                        unlockLevel[index - 1] = level;
                    }
                }
            }
        }
        return unlockLevel;
    }

    /// <summary>
    /// Whether the player may save line-ups (the save-party screen): from the level
    /// gds_CanSavePartyLevel gives on.
    /// </summary>
    public static bool gds_CanSaveParty()
    {
        return PlayerInfoUtil.level >= gds_CanSavePartyLevel();
    }

    /// <summary>
    /// The player level that opens saving line-ups: the lowest level of the playerLevel table whose
    /// row sets "saveParty" (any value above 0). 0 when no row does, so saving is always open.
    /// </summary>
    public static int gds_CanSavePartyLevel()
    {
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("playerLevel", out token);
        }
        int unlock = 0;
        if (token == null)
        {
            return unlock;
        }
        foreach (var item in token)
        {
            foreach (JObject sub_item in item)
            {
                // Value<int?> turns a missing field into null and GetValueOrDefault turns that
                // into 0, so rows without saveParty are skipped like rows with 0.
                if (sub_item.Value<int?>("saveParty").GetValueOrDefault() <= 0)
                {
                    continue;
                }
                int level = sub_item.Value<int>("level");
                // 0 means "nothing found yet", so the first qualifying row sets unlock and later
                // rows replace it only with a lower level.
                if (unlock == 0 || level < unlock)
                {
                    unlock = level;
                }
            }
        }
        return unlock;
    }

    /// <summary>
    /// 0 doubles as "not yet computed". When playerLevel is missing, GetMaxSquadIndex returns 0 and
    /// the table is searched again on every access.
    /// </summary>
    static int maxSquadIndex_;
    public static int maxSquadIndex
    {
        get {
            if (maxSquadIndex_ == 0)
            {
                maxSquadIndex_ = GetMaxSquadIndex();
            }
            return maxSquadIndex_;
        } 
    }

    /// <summary>
    /// Scans every playerLevel row and returns the largest maxSquad value, or 0 when the table is
    /// absent. This sets the length of the unlockLevel array.
    /// </summary>
    static int GetMaxSquadIndex()
    {
        int maxSquad_ = 0;
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("playerLevel", out token);
        }

        if (token == null)
        {
            return maxSquad_;
        }

        foreach (var item in token)
        {
            foreach (JObject sub_item in item)
            {
                int index = sub_item.Value<int>("maxSquad");
                if (index > maxSquad_)
                {
                    maxSquad_ = index;
                }
            }
        }

        return maxSquad_;
    }

    /// <summary>
    /// Reads maxCard from the playerLevel row keyed by the player's current level. Example: at
    /// level 12 it reads playerLevel["12"].maxCard. It returns 0 when the table, the row or the
    /// field is missing.
    /// </summary>
    public static int GetCurLevelMaxCardNum()
    {
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("playerLevel", out token);
        }
        if (token != null)
        {
            int level  = PlayerInfoUtil.level;
            if (token.SelectToken(level.ToString()) != null)
            {
                JToken value = token[level.ToString()];
                if (value != null && value.SelectToken("maxCard") != null)
                {
                    return value.Value<int>("maxCard");
                }
            } 
        }
        return 0;
    }

    /// <summary>
    /// Wraps GetGdsCard and converts the definition with ToDeckItemVO, so the result starts at
    /// level 1. It returns null for unknown ids.
    /// </summary>
    public static DeckItemVO GetCard(object id)
    {
        DeckItemVO card = null;
        GDS_CardVO vo = GetGdsCard(id);
        if (vo != null)
        {
            card = vo.ToDeckItemVO();
        }
        return card;
    }

    //进化需要费用
    public static int CalcEvolveCost(DeckItemVO vo1, DeckItemVO vo2)
    {
        int cost;
        if (vo1 == null || vo2 == null)
        {
            return 0;
        }
        // The rarity row comes from the first card's star, the father price from the first card's
        // level row in grow, and the mother price from the second card's level row.
        JToken rare = GetRareData(vo1.star);
        JToken grow1 = GetGrowData(vo1.level);
        JToken grow2 = GetGrowData(vo2.level);
        // Any missing row makes the whole cost 0 rather than a partial sum.
        if (rare == null || grow1 == null || grow2 == null)
        {
            return 0;
        }

        int BaseEvolveCost = rare.Value<int>("BaseEvolveCost");
        int fatherprice = grow1.Value<int>("fatherprice");
        int motherprice = grow2.Value<int>("motherprice");

        // Example: BaseEvolveCost 1000 plus fatherprice 200 plus motherprice 150 gives 1350.
        cost = BaseEvolveCost + fatherprice + motherprice;
        return cost;
    }


    /// <summary>
    /// 计算吃饭的费用
    /// </summary>
    /// <returns></returns>
    /// <param name="leader">主卡</param>
    /// <param name="trashList">吃掉卡的列表</param>
    public static int gds_CalcEnhanceCost(DeckItemVO leader, List<DeckItemVO> trashList)
    {
        // The base part is the leader's rarity BaseMergeCost plus the targetprice of its level
        // row. If either row is missing the base is 0, but feeder prices are still added.
        var rarecfg = GDSUtil.GetRareData(leader.star);
        var growcfg = GDSUtil.GetGrowData(leader.level);
        float price;
        if (rarecfg == null || growcfg == null)
        {
            price = 0;
        }
        else
        {
            int baseMerge = rarecfg.Value<int>("BaseMergeCost");
            int targetPrice = growcfg.Value<int>("targetprice");
            price = baseMerge + targetPrice;
        }


        // Null entries in trashList are skipped. Example: base 500 with feeders priced 120 and 80
        // gives 700.
        foreach (var feeder in trashList)
        {
            if (feeder == null)
            {
                continue;
            }
            price += getFeederPrice(feeder);
        }
        // The float sum is truncated toward zero on return.
        return (int)price;
    }

    /// <summary>
    /// Price for one feeder, read from the grow row at the feeder's level. It returns 0 when that
    /// row is missing.
    /// </summary>
    static float  getFeederPrice(DeckItemVO feeder)
    {
        JToken grow = GDSUtil.GetGrowData(feeder.level);
        float price = 0;
        if (grow == null)
        {
            return price;
        }
        int star = feeder.star;
        // Looks for a star-specific column first, e.g. "feederprice4" for a 4-star feeder. A
        // missing field reads as 0 here.
        price = grow.Value<int>("feederprice" + star);
        // When the star column is missing or not positive, the generic "feederprice" column is
        // used instead.
        return price > 0 ? price : grow.Value<int>("feederprice");
    }

    /// <summary>
    /// 是否可以强化
    /// </summary>
    /// <param name="leaderCard"></param>
    /// <param name="trashList"></param>
    /// <returns></returns>
    public static bool gds_CanEnhanced(DeckItemVO leaderCard, List<DeckItemVO> trashList)
    {
        // Runs the full preview and compares the resulting level with the card's maxLevel. It
        // returns false whenever the preview ends at that level, including when the leader is
        // already there.
        DeckItemVO card = gds_CalcEnhancedPreview(leaderCard, trashList);
        if (card.maxLevel == card.level)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 计算强化后的机器人
    /// </summary>
    /// <param name="leaderCard"></param>
    /// <param name="trashList"></param>
    public static DeckItemVO gds_CalcEnhancedPreview(DeckItemVO leaderCard, List<DeckItemVO> trashList)
    {
        // The preview is built on a new DeckItemVO filled by CopyFrom, and every change below is
        // made to that new object.
        DeckItemVO leader = new DeckItemVO().CopyFrom(leaderCard);
        // The cap comes from the card definition's MaxLevel, not from the deck item's own maxLevel
        // field.
        int maxlv = GetGdsCard(leader.id.ToString()).MaxLevel;
        foreach (var feeder in trashList)
        {
            if (feeder == null)
            {
                continue;
            }
            // Once the cap is reached, the remaining feeders are not processed.
            if (leader.level >= maxlv)
            {
                break;
            }

            //特殊吃卡单独处理
            JToken feeder_spenhance = GetSpecialEnhanceVO(feeder.id); 
            if (feeder_spenhance == null){   
                JToken rare = GetRareData(feeder.star);
                JToken evolveLv = GetEvolveVO(feeder.evolveLevel);
                // Feeders lacking a rare row, an evolveLevel row or BaseExp in either row add no
                // exp at all.
                if (rare != null && evolveLv != null && rare.SelectToken("BaseExp") != null && evolveLv.SelectToken("BaseExp") != null)
                {
                    // Exp gained is rare BaseExp times evolveLevel BaseExp plus 70% of the
                    // feeder's total exp. Example: 100 × 1.5 + 200 × 0.7 = 290.
                    float expBase = (float)(rare.Value<float>("BaseExp") * evolveLv.Value<float>("BaseExp") + GDSUtil.gds_GetCardTotalExp(feeder) * 0.7);
                    leader.exp += (int)expBase;                    
                }
            }
            else
            {
                // A non-zero addLvl takes precedence over addExp. It raises the level directly,
                // capped at maxlv, and discards any exp carried so far.
                if (feeder_spenhance.SelectToken("addLvl") != null && feeder_spenhance.Value<int>("addLvl") != 0) {
                    int new_lv = leader.level + feeder_spenhance.Value<int>("addLvl");
                    leader.level = Mathf.Min(maxlv, new_lv);
                    leader.exp = 0;
                }
                else if (feeder_spenhance.SelectToken("addExp") != null && feeder_spenhance.Value<int>("addExp") != 0)
                {
                    leader.exp += feeder_spenhance.Value<int>("addExp");
                }
            }
            // Levels are recalculated after every feeder, so the cap check at the top of the loop
            // sees the updated level.
            gds_UpdateLevelWithExp(leader);
        }

        // HP and ATK are recomputed once, for the final previewed level.
        gds_UpdateHpAtk(leader);
        return leader;
    }


    /// <summary>
    /// 使用exp获取卡片的等级
    /// </summary>
    /// <param name="leader">主角色</param>
    /// <returns></returns>
    static DeckItemVO gds_UpdateLevelWithExp(DeckItemVO leader)
    {
        FC.Debug.Log("_UpdateLevel_With_Exp  card = " + leader.id + " exp = " + leader.exp + " lv = " + leader.level + "\n");
        int maxlv;
        // The cap is read from the card definition again, so the level never rises past MaxLevel.
        maxlv = GetGdsCard(leader.id).MaxLevel;
        // Spends exp level by level using each level's requirement. Example: level 3 with exp 250
        // and requirements 100 at level 3, 120 at level 4 and 200 at level 5 ends at level 5 with
        // exp 30. A missing grow row counts as a 0 requirement, so the level keeps climbing.
        for (int i = leader.level; i < maxlv; i++)
        {
            float expLv = getGrowExp(i, leader.star);
            if (leader.exp < expLv)
            {
                break;
            }
            leader.level++;
            leader.exp -= (int)expLv;
        }
        // Below the cap, EXP holds the requirement of the new current level. At the cap, the level
        // is clamped, and exp and EXP are both set to 1.
        if (leader.level < maxlv)
        {
            leader.EXP = (int)getGrowExp(leader.level, leader.star);
        }
        else
        {
            leader.level = maxlv;
            leader.EXP = leader.exp = 1;
        }
        return leader;
    }

    /// <summary>
    /// 获取升级基础经验值
    /// </summary>
    /// <param name="lv">Lv.</param>
    /// <param name="star">Star.</param>
    private static float getGrowExp(int lv, int star)
    {
        JToken cfg = GetGrowData(lv);
        float v = 0;
        if (cfg == null)
        {
            return v;
        }

        // A star-specific column such as "exp5" is read first. It falls back to the generic "exp"
        // column when that value is missing or not positive.
        v = cfg.Value<float>("exp" + star);

        return v > 0 ? v : cfg.Value<float>("exp");
    }

    /**
	 * 计算卡片的攻击生命值
	 * @param card
	 * 
	 */
    public static DeckItemVO gds_UpdateHpAtk(DeckItemVO card)
    {
        // The definition's GrowType picks the Type1_grow or Type2_grow column of the grow row at
        // the card's current level.
        string growStr = GetGdsCard(card.id).GrowType;
        float baseHP = card.baseHP;
        float baseATK = card.baseATK;
        FC.Debug.Log("baseHP = " + baseHP +  " baseATK=" + baseATK + "\n");
        JToken cfg = GetGrowData(card.level);
        float hp_ = 0;
        float atk_ = 0;
        string[] tmp = null;
        if (growStr.Equals("Type1"))
        {
            tmp = cfg.Value<string>("Type1_grow").Split(',');
        }
        else if (growStr.Equals("Type2"))
        {
            tmp = cfg.Value<string>("Type2_grow").Split(',');
        }
        // The column holds either one multiplier shared by HP and ATK, or "hp,atk". Example:
        // "1.5,1.2" with base HP 1000 and ATK 200 gives 1500 and 240, while "2" doubles both. With
        // three or more parts, or text that does not parse, the multipliers stay 0.
        if (tmp.Length == 1)
        {
            float.TryParse(tmp[0], out hp_);
            atk_ = hp_;
        }
        else if (tmp.Length == 2)
        {
            float.TryParse(tmp[0], out hp_);
            float.TryParse(tmp[1], out atk_);
        }
        baseHP *= hp_;
        baseATK *= atk_;

        // The scaled values are truncated to int. Only HP and ATK are written, and baseHP and
        // baseATK stay unchanged.
        card.HP =(int)baseHP;
        card.ATK = (int)baseATK;
        return card;
    }

    /**
     * 获取总共总结是
     */
    public static int gds_GetCardTotalExp(DeckItemVO card)
    {
        float exp = card.exp;
        // Adds the requirements of every level from 1 up to the one below the current level to the
        // exp carried now. Example: level 3 with exp 40 and requirements of 100 and 150 gives 290.
        for (int i = 1; i < card.level; i++)
        {
            exp += getGrowExp(i, card.star);
        }
        FC.Debug.Log("card id= " + card.id + " lv=" + card.level + " star=" + card.star + "exp=" + exp + "\n");
        return (int)exp;
    }


    /// <summary>
    /// Looks up the card, then the card named by its nextEvolve id. It returns null if either
    /// lookup fails.
    /// </summary>
    public static GDS_CardVO gds_GetNextEvolveCard(object key)
    {
        string id = key.ToString();
        GDS_CardVO gds_card = GetGdsCard(id);
        if (gds_card != null)
        {
            // The int nextEvolve is converted to text by concatenating it with an empty string, to
            // match the string keys of the card table.
            gds_card = GetGdsCard(gds_card.nextEvolve + string.Empty);
        }
        return gds_card;
    }

    /// <summary>
    /// Grow rows are keyed by card level. The key text is applied as a JSON path through
    /// SelectToken, and null is returned when the table or the row is missing.
    /// </summary>
    public static JToken GetGrowData(object key)
    {
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("grow", out token);
        }

        if (token == null)
        {
            return null;
        }
        if (token.SelectToken(key.ToString()) != null)
        {
            return token.SelectToken(key.ToString());
        }
        return null;
    }

    /// <summary>
    /// Rare rows are keyed by star count. Null is returned when the table or the row is missing,
    /// which callers treat as "no cost" or "no exp".
    /// </summary>
    public static JToken GetRareData(object key)
    {
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("rare", out token);
        }

        if (token == null)
        {
            return null;
        }
        if (token.SelectToken(key.ToString()) != null)
        {

            return token.SelectToken(key.ToString());
        }

        return null;
    }

    /// <summary>
    /// Returns the evolveLevel row for key, or null when the id text is empty or the table or row
    /// is missing.
    /// </summary>
    public static JToken GetEvolveVO(object key)
    {
        string id = key.ToString();
        JToken token = null;
        JToken subToken = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("evolveLevel", out token);

        }
        if (string.IsNullOrEmpty(id))
        {
            return subToken;
        }
        if (token != null)
        {
            subToken = token.SelectToken(id);
        }
        return subToken;
    }
    /// <summary>
    /// Returns the specialEnhance row for a feeder's card id. A non-null result makes
    /// gds_CalcEnhancedPreview use addLvl or addExp instead of the normal exp formula.
    /// </summary>
    public static JToken GetSpecialEnhanceVO(object key)
    {
        string id = key.ToString();
        JToken token = null;
        JToken subToken = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("specialEnhance", out token);

        }
        if (string.IsNullOrEmpty(id))
        {
            return subToken;
        }
        if (token != null)
        {
            subToken = token.SelectToken(id);
        }
        return subToken;
    }

    /// <summary>
    /// Deserializes one skillEffect row by id. A missing table or row returns null, and a parse
    /// failure is logged and also returns null.
    /// </summary>
    public static GDS_SkillEffect getSkillEffect(string id)
    {
        JToken token = null;
        GDS_SkillEffect skillEffect = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("skillEffect", out token);
        }
        if (token != null)
        {
            JToken subToken = token.SelectToken(id);
            if (subToken != null)
            {
                try
                {
                    skillEffect = FC.JSON.ParseObject<GDS_SkillEffect>(subToken.ToString());
                }
                catch (Exception e)
                {
                    FC.Debug.LogError("gds skill effect  convert  error ; skill effect  id is  " + id + e);
                }
            }
        }
        return skillEffect;
    }

    /// <summary>
    /// Same pattern as getSkill's sibling lookups, but for the "skill" table, with an extra early
    /// null for an empty id.
    /// </summary>
    public static SkillVO getSkill(object key)
    {
        JToken token = null;
        SkillVO skill = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("skill", out token);
        }
        string id = key.ToString();
        if (string.IsNullOrEmpty(id))
        {
            return skill;
        }
        if (token != null)
        {
            JToken subToken = token.SelectToken(id);
            if (subToken != null)
            {
                try
                {
                    skill = FC.JSON.ParseObject<SkillVO>(subToken.ToString());
                }
                catch (Exception e)
                {
                    FC.Debug.LogError("gds skill convert error ; skill id is  " + id + e);
                }
            }
        }
        return skill;
    }

    /// <summary>
    /// Rebuilds the whole combo map on every call, since GenerateCardComboList is not cached. It
    /// returns null when the card takes part in no combo.
    /// </summary>
    public static List<ComboItemVO> GetComboListByCardID(int cardID)
    {
        Dictionary<int, List<ComboItemVO>> comboSkillDic = GenerateCardComboList();
        if (comboSkillDic.ContainsKey(cardID))
        {
            return comboSkillDic[cardID];
        }
        return null;
    }

    /// <summary>
    /// Maps each card id to the combo skills that list it in switchSpecial. This comparison is
    /// case-sensitive, unlike CaculateCombos, which lowercases skillType first.
    /// </summary>
    private static Dictionary<int, List<ComboItemVO>> GenerateCardComboList()
    {
        Dictionary<int, List<ComboItemVO>> comboDic = new Dictionary<int, List<ComboItemVO>>();
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("skill", out token);
        }
        if (token == null)
        {
            return comboDic;
        }

        foreach (var item in token)
        {
            foreach (JToken sub_item in item)
            {
                try
                {
                    if (sub_item.Value<string>("skillType") != "combo")
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(sub_item.Value<string>("switchSpecial")))
                    {
                        continue;
                    }
                    string[] comboCards = sub_item.Value<string>("switchSpecial").Split(',');
                    if (comboCards == null || comboCards.Length == 0)
                    {
                        continue;
                    }
                    // One ComboItemVO is created per skill and added under every card id it lists,
                    // so all those lists share the same object.
                    ComboItemVO comboVO = new ComboItemVO();
                    comboVO.skill = sub_item.Value<int>("skillId");
                    comboVO.cards = new List<int>();
                    foreach (string cardID in comboCards)
                    {
                        // int.Parse throws on non-numeric text. The catch then logs the skill and
                        // moves on, and entries already added for earlier ids of that skill
                        // remain.
                        int cid = int.Parse(cardID);
                        comboVO.cards.Add(cid);
                        DeckItemVO vo = GetCard(cid.ToString());
                        if (vo != null)
                        {
                            comboVO.deckItems.Add(vo);
                        }
                        if (!comboDic.ContainsKey(cid))
                        {
                            comboDic.Add(cid, new List<ComboItemVO>());
                        }

                        comboDic[cid].Add(comboVO);
                    }
                }
                catch (Exception e)
                {
                    FC.Debug.LogError("skill is error , skill id is " + sub_item.Value<string>("skillId") + e);
                }
            }
        }
        return comboDic;
    }

    /// <summary>
    /// 是否有费用数据
    /// </summary>
    /// <returns><c>true</c>, if have cost data was ised, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    public static bool IsHaveCostData(GDS_Cost[] data)
    {
        if (data == null)
        {
            return false;
        }
        if (data.Length > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a combo from matched deck cards using their gid values, unlike GenerateCardComboList,
    /// which stores card ids. An empty list adds nothing.
    /// </summary>
    private static void AddToComboList(List<ComboItemVO> comboList, int skillId, List<DeckItemVO> deckItemList)
    {
        if (deckItemList.Count > 0)
        {
            ComboItemVO combo = new ComboItemVO();
            combo.skill = skillId;
            foreach (var deckItem in deckItemList)
            {
                combo.cards.Add(deckItem.gid);
                combo.deckItems.Add(deckItem);
            }
            comboList.Add(combo);
        }
    }

    /// <summary>
    /// For each comma-separated base id, takes the first non-null card with that baseId. The list
    /// is returned only if every id found a match; otherwise the result is null. Example: "101,102"
    /// against cards with baseIds 101 and 103 gives null.
    /// </summary>
    private static List<DeckItemVO> CheckSpecialCards(List<DeckItemVO> cards, string condition)
    {
        List<DeckItemVO> result = new List<DeckItemVO>();
        string[] conditions = condition.Split(',');
        foreach (var conditionString in conditions)
        {
            int conditionInt = -1;
            // A part that fails to parse becomes 0, because TryParse overwrites the -1, and it
            // then matches cards whose baseId is 0.
            int.TryParse(conditionString, out conditionInt);
            for (int i = 0, count = cards.Count; i < count; i++)
            {
                var card = cards[i];
                if (card == null)
                {
                    continue;
                }
                // The same card can satisfy a repeated id: with "101,101" and one card of baseId
                // 101, it is added twice and the counts still match.
                if (card.baseId == conditionInt)
                {
                    result.Add(card);
                    break;
                }
            }
        }
        if (result.Count == conditions.Length)
        {
            return result;
        }
        return null;
    }


    /// <summary>
    /// Lists every combo skill whose switchSpecial base ids are all present among the given cards.
    /// A null card list or missing skill table gives an empty list, not null.
    /// </summary>
    public static List<ComboItemVO> CaculateCombos(List<DeckItemVO> cards)
    {
        List<ComboItemVO> comboList = new List<ComboItemVO>();
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("skill", out token);
        }
        if (cards == null || token == null)
        {
            return comboList;
        }

        foreach (var item in token)
        {
            foreach (JToken sub_item in item)
            {
                try
                {
                    // skillType is compared after ToLower, so "Combo" and "COMBO" also count here.
                    if (string.IsNullOrEmpty(sub_item.Value<string>("skillType")) || sub_item.Value<string>("skillType").ToLower() != "combo")
                    {
                        continue;
                    }
                    List<DeckItemVO> comboCards = null;
                    if (!string.IsNullOrEmpty(sub_item.Value<string>("switchSpecial")))
                    {
                        comboCards = CheckSpecialCards(cards, sub_item.Value<string>("switchSpecial"));
                    }
                    if (comboCards != null)
                    {
                        AddToComboList(comboList, sub_item.Value<int>("skillId"), comboCards);
                    }
                }
                catch (Exception e)
                {
                    FC.Debug.LogError("skill is error , skill id is " + sub_item.Value<string>("skillId") + e);
                }
            }
        }
        return comboList;
    }

    /// <summary>
    /// Looks for a skill row whose skillType is exactly "Teambuff" and whose field named by name
    /// equals cfg, then deserializes it.
    /// </summary>
    public static SkillVO GetTeamBuffWithCfg(string name, string cfg)
    {
        JToken token = null;
        if (gdsObject != null)
        {
            gdsObject.TryGetValue("skill", out token);
        }
        SkillVO data = null;
        if (token == null)
        {
            return data;
        }
        if (!string.IsNullOrEmpty(cfg))
        {
            foreach (var item in token)
            {
                foreach (JToken sub_item in item)
                {
                    if (sub_item.SelectToken("skillType") != null && sub_item.Value<string>("skillType").Equals("Teambuff") && sub_item.Value<string>(name).Equals(cfg))
                    {
                        try
                        {
                            data = FC.JSON.ParseObject<SkillVO>(sub_item.ToString());
                            break;
                        }
                        catch (Exception e)
                        {
                            FC.Debug.LogError("skill is error , skill id is " + sub_item.Value<string>("skillId") + e);
                        }
                    }
                }
            }
        }
        else
        {
            // An empty cfg skips the search entirely, logs the arguments and returns null.
            FC.Debug.Log("incorrect: name=" + name + " cfg=" + cfg + "\n");
        }
        return data;
    }

    /// <summary>
    /// 清空缓存
    /// </summary>
    public static void ClearData()
    {
        // Only these three caches hold derived data; the other lookups read the store live. Call
        // this after the gds store changes so that gdsVO, gds_GetUnlockLevel and maxSquadIndex are
        // rebuilt from the new data.
        gdsVO_ = null;
        unlockLevel = null;
        maxSquadIndex_ = 0;
    }

    #endregion
}

/// <summary>
/// Deserialization target for the whole gds object in gdsVO. Tables not declared here, such as card
/// or grow, are read through JToken lookups instead.
/// </summary>
public class GDSVO
{
    public Dictionary<string, GDS_HelpItem[]> help;
    public GDS_CrestStyle[] CrestStyle;
    public GDS_CrestColor[] CrestColor;
    public GDS_CrestEmblem[] CrestEmblem;
    public GDS_CrestShape[] CrestShape;
    public string[] imgBoss;
    public string[] imgQuest;
    public Hashtable userVoice;
    public RENNOTO.KFile[] ota;

    /// <summary>
    /// Keys are parsed as ints from the JSON object's property names during deserialization.
    /// </summary>
    public Dictionary<int, GDS_GuildPermission> guildPermission;
}

/// <summary>
/// One cost entry. IsHaveCostData treats a null or empty array of these as "no cost data".
/// </summary>
public class GDS_Cost
{
    public string type;
    public string subType;
    public int count;
    public object extra;
}

public class GDS_CrestShape
{
    public int CrestShapeID;
    public bool IsPremium;
    public GDS_Cost[] Cost;
    public string CrestShapeImageName;
    public int Version;
}
public class GDS_CrestStyle
{
    public int CrestStyleID;
    public bool IsPremium;
    public GDS_Cost[] Cost;
    public string CrestStyleImageName;
    public int Version;
}
public class GDS_CrestColor
{
    public int CrestColorID;
    public int CrestColorType;
    public bool IsPremium;
    public int CrestColorR;
    public int CrestColorG;
    public int CrestColorB;
}
public class GDS_CrestEmblem
{
    public int CrestEmblemID;
    public int CrestType;
    public bool IsPremium;
    public GDS_Cost[] Cost;
    public string CrestImageName;
    public int Version;
}

public class GDS_GuildPermission
{
    public int typeId;
    public int buyGuildGold;
    public int promote;
    public int demote;
    public int kick;
    public int summonBoss;
    public int invite;
    public int disband;
    public int checkRequest;
    public int editAnnouncement;
    public int editDesc;
    public int editAlias;
    public int editJoinType;
    public int editCrest;
    public int getGuild;
    public int memberPK;
}
public class SecretarySpeechVO
{
    public int id;
    public int type;
    public int level;
    public string trigger;
    public int priority;
    public int fteFlag;
    public string content;
}



public class UpgradeVO
{
    public UP_GDSVO gds;
    public UP_STRVO str;
}

public class UP_GDSVO
{
    public string version;
    public GDSVO context;
}
public class UP_STRVO
{
    public string version;
    public Dictionary<string, object> context;
}

public class GDS_SkillEffect
{
    public int effectId;
    public string effectImg;
    public string effectType;
    public string VFX;
    public string BPCost;
    public string BP;
}

public class GDS_HelpItem
{
    public string label;
    public string button;
    public string title;
    public string content;
    public int buttonId;
}

public class GDS_CardEvloveLevelVO
{
    public int level;
    public float BaseExp;
    public float sellPrice;

}

public class GDS_SpecialEnhanceVO{
    public int switchSpecial; //卡片id
    public int addLvl; //额外加的等级
    public int addExp;
}

public class GDS_CardVO
{
    public int ID;
    public int baseId;
    public int evolveLevel;
    public int nextEvolve;
    public string Name;
    public int Star;
    public int BPCOST; //monster cost // 召集
    public int Clan;
    public string GrowType;
    public int Gender;
    public int SkillID;
    public int HP;
    public int ATK;
    public int MaxLevel;
    public string Description;

    public int imgID;
    public int OTAVersion;
    public int resType;  //1 enemy  2 player 
    public string specieType;// 种类
    public int isGiant;  // 是否巨人
    public int cellCount; //巨人格子数量
    public string TriggerVFX;
    public string VFX;

    /// <summary>
    /// Creates a deck item at level 1 from the definition. Star becomes star and BPCOST becomes
    /// cost. Name, GrowType and Description are not carried, which is why gds_UpdateHpAtk reads
    /// GrowType from the card table again.
    /// </summary>
    public DeckItemVO ToDeckItemVO()
    {
        return new DeckItemVO { id= ID ,baseId = baseId,evolveLevel = evolveLevel,star = Star,clan = Clan,
            skillId = SkillID, HP=HP,ATK=ATK,maxLevel=MaxLevel,imgID=imgID,level=1,resType= resType,specieType = specieType,
            isGiant = isGiant,cellCount = cellCount,cost = BPCOST };
    }

}

/// <summary>
/// Its field names match the playerLevel row fields that the GDSUtil helpers read: level, maxCard
/// and maxSquad.
/// </summary>
public class PlayerLevelVO
{
    public int level;
    public int exp;
    public int maxCard;
    public int maxSquad;
    public int maxFriend;
    public int maxTicket;
}

public class GachaCostVO
{
    public string costType;
    public string costCount;

}
public class GachaItemVO
{

    public string name;
    public string gachaId;
    public GachaCostVO[] cost;
    public string[] cards;
    public string keepTimes;
    public string desc;
    public int stars;
    public string pic;
    public bool isTireSommon;
    public string tierStr;
    public string tierCardName;
    public string tierDropRateStrUp;
    public string tierDropRateStrDown;
    public JObject[] tierRewards;
    public int tierCountDown;
    public string tierId;
}

public class GachaAdCardVO
{
    public DeckItemVO card;
}
public class GachaListVO
{
    public GachaAdCardVO[] banner;
    public GachaItemVO[] gacha;
    public string focusGachaId;
    public bool resetPosition;
}


public class GachaResultVO
{
    public string costType;
    public int costCount;
    public JObject drop;
    public JObject[] items;
    public JObject[] rewardItems;
    public string curGachaId;
    public GachaItemVO nextTier;

}


public class GachaEventVO
{
    public int uid;
    public int cardId;
    public int time;
}
public class GachaEventsVO
{
    public GachaEventVO[] events;
}

/// <summary>
/// Reads the "globalinfo" data store. Each property fetches the store afresh and falls back to 0,
/// false or an empty string when the store is missing.
/// </summary>
public static class GlobalInfoUtil
{
    public static DataStoreJson globalInfoDS
    {
        get
        {
            return FC.Facade.Instance.dataStoreManager.GetDataStore("globalinfo") as DataStoreJson;
        }
    }

    public static bool haveBeginOffer
    {
        get {
            if(globalInfoDS != null)
            {
                JToken token = globalInfoDS.GetValue("beginoffer") as JToken;
                // An offer stored as an empty JSON array serializes to "[]" and counts as no
                // offer. Any other value counts as an offer.
                if("[]" == token.ToString())
                {
                    return false;
                } 
                return true; 
            }
            return false;
        }
    }
    public static int  endTime {
        get {
            if(globalInfoDS != null)
            {
                // The dotted path is passed unchanged to DataStoreJson.GetValue.
                return globalInfoDS.GetValue<int>("beginoffer.endTime"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferAP
    {
        get {
            if(globalInfoDS != null)
            {
                // The reward properties read fixed positions in beginoffer.reward, so the order of
                // that list decides which value each property reports.
                return globalInfoDS.GetValue<int>("beginoffer.reward[0].count"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferBP
    {
        get {
            if(globalInfoDS != null)
            {
                return globalInfoDS.GetValue<int>("beginoffer.reward[1].count"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferTicket
    {
        get {
            if(globalInfoDS != null)
            {
                return globalInfoDS.GetValue<int>("beginoffer.reward[2].count"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferCardCount
    {
        get {
            if(globalInfoDS != null)
            {
                return globalInfoDS.GetValue<int>("beginoffer.reward[3].count"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferCardID
    {
        get {
            if(globalInfoDS != null)
            {
                // The card id comes from the extra object of the same fourth reward entry that
                // beginnerOfferCardCount reads.
                return globalInfoDS.GetValue<int>("beginoffer.reward[3].extra.id"); 
            }
            return 0;
        }
    }

    public static int beginnerOfferGems
    {
        get {
            if(globalInfoDS != null)
            {
                return globalInfoDS.GetValue<int>("beginoffer.reward[4].count"); 
            }
            return 0;
        }
    }

    public static string facebookId
    {
        get
        {
            if (globalInfoDS != null)
            {
                return globalInfoDS.GetValue<string>("facebookId");
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Whole hours and minutes, with seconds dropped. Example: 3725 gives "1h 02m". Hours are
    /// neither padded nor wrapped at 24.
    /// </summary>
    public static string ts2HM(long ts)
    {
        long h = ts/3600; 
		ts %= 3600;
        long m = ts/60;
        return string.Format("{0}h {1:00}m", h, m);
    }

    /// <summary>
    /// Example: 3725 with sp " " gives "1H 02M 05S". With fixzero false it gives "1H 2M 5S". sp is
    /// inserted after H and after M.
    /// </summary>
    public static string ts2HSMWithUnit(long ts, string sp = "", bool fixzero = true)
    {
        long h = ts/3600; 
        ts %= 3600;
        long m = ts/60;
		long s = ts%60;
        if(fixzero){
			return string.Format("{0}H{3}{1:00}M{4}{2:00}S", h, m, s, sp, sp);	
		}

		return string.Format("{0}H{3}{1}M{4}{2}S", h, m, s, sp, sp);	 
    }

    public static int lifeTimeSpent {  
        get {
            int lifeTime = 0;
            if(globalInfoDS != null)
            { 
                // The value is stored as text and parsed here. It gives 0 when it is missing or is
                // not an integer.
                string lifeTimeStr = globalInfoDS.GetValue<string>("lifeTimeSpent"); 
                int.TryParse(lifeTimeStr, out lifeTime);
            }
            return lifeTime;
        }
    }
}


public class GuildVO:GuildInfoVO
{
    public int status;
    public int needGold;
    public int needLevel;

}

public class GuildOptionVO:GuildInfoVO
{
    public int status = 1;
}

public class GuildJoinVO:GuildVO
{
    /// <summary>
    /// Declares its own status, with a default of 1, which hides GuildVO.status, whose default is
    /// 0.
    /// </summary>
    public int status = 1;
}

public class GuildLookupVO
{
    public GuildItem[] guilds;
    public int nextPage;
    public string prefix;
    public int status = 1;
}

public class GuildEditDescVO
{
    public int status = 1;
}

public class GuildKickVO
{
    public int status = 1;
}

public class GuildInviteVO
{
    public int status = 1;
}

public class GuildPromoteVO
{
    public int status = 1;
}

public class GuildDemoteVO
{
    public int status = 1;
}

public class GuildLeaveVO
{
    public int status = 1;
}

public class GuildDisbandVO:GuildInfoVO
{
    public int status = 1;

}
public class GuildUndisbandVO:GuildInfoVO
{
    public int status = 1;
}

public class GuildMembersVO
{
    public GuildMemberVO[] allMembers;
    public int nextPage;
    public int status = 1;
}

public class GuildMemberVO
{
    public int uid;
    public string name;
    public int memberType;
    public string title;
    public int rank;
    public int level;
    public int lastLogin;
}

public class GuildItem
{
    public int id;
    public string name;
    public string leader;
    public int members;
    public int maxMember;
    public int mights;
    public int joinType;
    public int rank;
    public int level;
    public string desc;
    public int crestShapeId;
    public int crestStyleId;
    public int crestBaseColor;
    public int crestPrimaryColor;
    public int crestEmblem;
}
