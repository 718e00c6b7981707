/*
 * Holds the plain data records for cards, skills, combos and saved team layouts, plus the profile
 * container that is parsed from and serialized to a JSON string. DeckItemVO carries one card's
 * stats and derives its level bonus, boss status and size class from those fields. DeckProfileVO
 * is used in the order Parse, then Check: Parse rebuilds the profile from profileStr, and Check
 * creates an empty profile if needed, pads or trims the saved options to nProfile and appends one
 * temporary slot priced from slotCost. SerializeProfile strips temporary options before producing
 * JSON.
 */
using System;
using System.Collections.Generic;

// ---- 队伍 Manager ---

public class DeckItemVO
{
    public string name;
    public int baseId;
    public int gid;
    public int id;
    public int level = 1;
    public int maxLevel;
    public int HP;
    public int ATK;
    public int skillId;

    private int clan_;
    /// <summary>
    /// The backing field starts at 0 until the setter runs, so a freshly created card reports clan
    /// 0, which IsBossCard treats as non-boss.
    /// </summary>
    public int clan
    {
        get { return clan_; }
        // Any value of 2 or above is stored as 2, and everything else, including 0, is stored as
        // 1.
        set
        {
            clan_ = value >= 2 ? 2 : 1;
        }
    }
    public int gender; // 0 男 1女 2未知
    public int cost; // 消耗
    public int star; //星级
    public int count = 1;
    public int timestamp; // 获得时间
    public int gold; // 金币奖励
    public int exp; // 经验值奖励
    public int EXP; // 经验值奖
    
    
    public int evolveLevel; // 进化等级
    public int imgID;
    public int maxEvolveLevel;
    public int baseHP;
    public int baseATK;

    public int resType; // 0卡牌，1末影虫
    public string specieType; // 种族描述

	/// <summary>
	/// True while evolveLevel is below maxEvolveLevel; with both left at 0 the card counts as not
	/// evolvable.
	/// </summary>
	public bool canEvolve {
		get {
			return evolveLevel < maxEvolveLevel;
		}
	}
    
    public int isGiant; // 0 为巨型，1 为小型
    public int cellCount; // 占用格子的数量

    /// <summary>
    /// Returns 10% of HP at max level and 5% otherwise, truncated toward zero; e.g. HP 1234 below
    /// max level gives (int)61.7 = 61.
    /// </summary>
    public int getBonusHP()
    {
        float bonusRate = 0;
        if (level == maxLevel)
        {
            bonusRate = 0.1f;
        }
        else
        {
            bonusRate = 0.05f;
        }

        return (int)(HP * bonusRate);
    }

    /// <summary>
    /// Same rule as getBonusHP applied to ATK: ATK 500 gives 50 at max level and 25 below it.
    /// </summary>
    public int getBonusATK()
    {
        float bonusRate = 0;
        if (level == maxLevel)
        {
            bonusRate = 0.1f;
        }
        else
        {
            bonusRate = 0.05f;
        }

        return (int)(ATK * bonusRate);
    }



    /// <summary>
    /// The setter folds every value of 2 or more into 2, so once clan has been assigned this is the
    /// same as clan == 2.
    /// </summary>
    public bool IsBossCard()
    {
        if (clan >= 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies field by field and returns this so calls can be chained; resType, specieType and
    /// count are not among the copied fields and keep this object's values. clan goes through the
    /// setter, so the copied value is normalized again.
    /// </summary>
    public DeckItemVO CopyFrom(DeckItemVO o)
    {
        this.name = o.name;
        this.baseId = o.baseId;
        this.gid = o.gid;
        this.id = o.id;
        this.level = o.level;
        this.maxLevel = o.maxLevel;
        this.HP = o.HP;
        this.ATK = o.ATK;
        this.skillId = o.skillId;
        this.clan = o.clan;
        this.gender = o.gender;
        this.cost = o.cost;
        this.star = o.star;
        this.timestamp = o.timestamp;
        this.gold = o.gold;
        this.exp = o.exp;
        this.EXP = o.EXP;
        this.evolveLevel = o.evolveLevel;
        this.imgID = o.imgID;
        this.maxEvolveLevel = o.maxEvolveLevel;

        this.baseHP = o.baseHP;
        this.baseATK = o.baseATK;

        this.isGiant = o.isGiant;
        this.cellCount = o.cellCount;

        return this;
    }

/// <summary>
/// Cards covering more than one cell count as special; cellCount 0 or 1 does not.
/// </summary>
public bool IsSpecialCard()
{
    if (cellCount > 1)
    {
        return true;
    }

    return false;
}
}


public class SkillVO
{
    public int skillId;
    public int skillImg;
    public string skillType;
    public string switchClan;
    public string switchSpecial;
    public string switchStar;
    public string switchCardLevel;
    public string switchHPNum;
    public string switchATKNum;
    public string switchFull;
    
	public string switchEvolveLevel;
    
	public string rarity;
    public string effects;
    public string VFX;

    public int next = -1;
}

public class ComboItemVO
{
    public int skill;
    public List<int> cards = new List<int>();
    public List<DeckItemVO> deckItems = new List<DeckItemVO>();
}


public class DebugComboItemVO
{
    public int skill;
    public int[] cards = null;
}

/// <summary>
/// 玩家本地存储的单只队伍
/// 预设 三个固定 1个自建
/// 三个 预设具有删除 保存 的功能 + 自建默认为canUse = true
/// 自建具有存储功能，canUse做开关控制
/// 
/// deck 中保存的是 队伍中的 gid数组，判断是否有序，需要进行反向解析得到
/// </summary>
public class DeckProfileOption
{
    public string name;
    public string[] deck;
    public int totalATK;
    public int totalHP;
    public int totalCost;
    public DeckItemVO heroImg;
   
    /// <summary>
    /// 编成次数
    /// </summary>
    public int isTempCost;
    public string isTempCostType;
    public int index;// -20:none leader 

    public string rank = "e";
    public bool isTemp = true;



    /// <summary>
    /// Compares this option's gid strings position by position with the proxy's current table;
    /// returns false when either array is null or the lengths differ.
    /// </summary>
    public bool SameWithDeck()
    {
        bool result = false;
        string[] deckGids = DeckProxy.GetInstance().GetDeckTableData().ToStrArray();
        if (deck == null || deckGids == null)
        {
            return result;
        }

        int len = deck.Length;
        if (len == deckGids.Length)
        {
            for (int i = 0; i < len; i++)
            {
                if (!deck[i].Equals(deckGids[i]))
                {
                    return result;
                }
            }

            result = true;
        }


        return result;
    }
}
/// <summary>
/// 玩家的多个 模拟 队伍实现的基础数据结构！
/// 此类的数据需要走外部 存储！
/// </summary>
public class DeckLocalProfile
{
    public List<DeckProfileOption> options;
}

public class DeckOptionCost
{
    public GDS_Cost[] cost;
}

/// <summary>
/// 玩家的多个 模拟 队伍实现的基础数据结构！
/// 此类的数据需要走外部 存储！
/// </summary>
public class DeckProfileVO
{
    public string profileStr;
    public DeckOptionCost[] slotCost;
    public DeckLocalProfile profile;

    /// <summary>
    /// nProfile is the number of permanent options Check keeps; while it is below maxProfile, one
    /// temporary, purchasable slot is appended after them.
    /// </summary>
    public int nProfile = 3;
    public int maxProfile = 10;

    public string SerializeProfile()
    {
        string profileStr = string.Empty;

        // In the path through DeckProxy.SerializeProfile this object is the proxy's deckProfile,
        // so temporary slots are removed from the very profile being serialized; any serialization
        // error is logged and an empty string is returned.
        ClearTempData();
        try
        {
            profileStr = FC.JSON.SerializeObject(DeckProxy.GetInstance().deckProfile.profile);
        }
        catch (Exception e)
        {
            FC.Debug.Log("  SerializeObject  " + e);
        }

        return profileStr;
    }

    private void ClearTempData()
    {
        try
        {
            // A null profile or options list makes RemoveAll throw; the error is logged and the
            // data is left as it was.
            profile.options.RemoveAll(item => item.isTemp);
        }
        catch (Exception e)
        {
            FC.Debug.LogError("" + e);
        }
    }

    /// <summary>
    /// Resets profile to null first, so an empty profileStr or a JSON error leaves it null for
    /// Check to replace with an empty profile.
    /// </summary>
    public void Parse()
    {
        profile = null;

        if (!string.IsNullOrEmpty(profileStr))
        {
            try
            {
                profile = FC.JSON.ParseObject<DeckLocalProfile>(profileStr);
            }
            catch (Exception e)
            {
                FC.Debug.Log("" + e);
            }
        }

    }

    /// <summary>
    /// Pads with permanent blank options up to nProfile, trims any extra, then adds one temporary
    /// slot. E.g. nProfile 3 with 5 stored options keeps the first 3 and appends a temp slot whose
    /// cost comes from slotCost[3].cost[0].
    /// </summary>
    private void SetOptions()
    {
        for (int i = profile.options.Count; i < nProfile; i++)
        {
            DeckProfileOption deckOption = new DeckProfileOption();
            deckOption.isTemp = false;
            profile.options.Add(deckOption);
        }
        if (profile.options.Count > nProfile)
        {
            profile.options.RemoveRange(nProfile, profile.options.Count - nProfile);
        }
        if (nProfile < maxProfile)
        {
            DeckProfileOption deckOption = new DeckProfileOption();
            deckOption.isTemp = true;
            // slotCost is indexed by nProfile, so it needs at least nProfile + 1 entries, and that
            // entry needs a non-empty cost array.
            deckOption.isTempCost = slotCost[nProfile].cost[0].count;
            deckOption.isTempCostType = slotCost[nProfile].cost[0].subType;
            
            profile.options.Add(deckOption);
        }
    }

    /// <summary>
    /// Run after Parse; it supplies an empty profile when Parse produced none, then normalizes the
    /// option list.
    /// </summary>
    public void Check()
    {
        if (profile == null)
        {
            profile = new DeckLocalProfile();
            profile.options = new List<DeckProfileOption>();
        }
        SetOptions();
    }
}
