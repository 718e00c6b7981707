/*
 * Plain data holders and integer constant tables for guilds: guild state, dated event lists, shop
 * items, join and create settings, and member, event, rank and crest codes. GuildInfoVO wraps one
 * GuildInfo, and each GuildInfo carries its events as GuildEvents groups, each holding GuildEvent
 * entries. Only three classes have behaviour. OptionsSetting compares, copies and logs five
 * settings. CreateInfo resets its own fields. GuildShopItem merges either kind of shop entry into
 * one shape.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using FC.DS;
using StringSplitOptions = System.StringSplitOptions;

public class GuildInfoVO
{
	public GuildInfo guildInfo;
}

public class GuildInfo
{
    public int id;
    public int joinType;

    public int mights;
    public int guildStatus;
    public string name;
    public string desc;

    public string announcement;

    public string leader;

    public int rank;
    public int members;
    public int maxMember;

    public int officers;
	public int maxOfficer;
	
	public int crest;
	public int memberType;
	
    /// <summary>
    /// Events arrive grouped; each group pairs a date string with the events recorded under it.
    /// </summary>
    public GuildEvents[] guildEvents;	

	public string leaderAlias;
	public string officerAlias;
	public string eliteAlias;
	public string memberAlias;
	
	public int crestShapeId;
	public int crestStyleId;
	public int crestBaseColor;
	public int crestPrimaryColor;
	public int crestEmblem;

	public int leftTimeSec;
	
	public int level;
	public int curMights;
	public int maxMights;
	public int maxLevel;
	public int giftLevel;
	public int curGiftPoints;
	public int nextGiftLevelPoints;
	public int disbandExpireTime;
	public int guildGold;
	public int guildGoldPrice;
	public int guildGoldFixedRate;
	public int maxGuildGold;
	public System.Collections.Generic.Dictionary<int, int[]> crestComponets;
	
	public int joinExpireTime;
}

public class CrestComponentType
{
	public const int SHAPE            = 1;
	public const int STYLE            = 2;
	public const int EMBLEM           = 3;
}

public class GuildEvents
{
    public string date;
    public GuildEvent[] events;
}

public class GuildEvent
{
    public string[] actor;

    public int type;
    public int create;
}

public class GuildEventType
{
    public const int GUILD_CREATE       = 1;
    public const int GUILD_JOIN         = 2;
    public const int GUILD_LEFT         = 3;
    public const int GUILD_KICK         = 4;
    public const int GUILD_PROMOTE      = 5;
    public const int GUILD_DEMOTE       = 6;
    public const int GUILD_JOIN_RULE_CHANGE = 7;
    public const int GUILD_EDIT_ANNOUNCE = 8;
    public const int CARD_SUMMON        = 9;
    public const int CARD_FIND          = 10;
    public const int GUILD_DISBAND      = 11;
    public const int GUILD_UNDISBAND    = 12;
    public const int ITEM_FOUND         = 13;
    public const int BOSS_UNLEASH       = 14;
    public const int BOSS_END           = 15;
	public const int GUILD_EDIT_DESCR     = 16;
	public const int GUILD_MEMBER_GACHA_5STAR_CARD = 17;
    public const int GUILD_MEMBER_GACHA_6STAR_CARD = 18;
    public const int GUILD_MEMBER_BUY_GUILD_GOLD = 19;
    public const int GUILD_MEMBER_GET_ARENA_MIGHT = 20;
    public const int GUILD_MEMBER_QUEST_GET_GUILD_GOLD = 21;
}

public class GuildJoinType
{
	public const int ANYONE           = 1;
	public const int CONFIRM          = 2;
    public const int INVITE           = 3;
}

public class GuildMemberType
{
	public const int LEADER = 1;
	public const int OFFICER = 2;
	public const int ELITE = 3;
	public const int MEMBER = 4;
}

public class StatuesCode
{
	public const int CAN_GREATE_JOIN			= 0;
	public const int IN_A_GUILD					= 1;
    public const int NEED_LEVEL					= 2;
    public const int NEED_GOLD					= 3;
}

public class OptionsSetting
{       
    public int joinType;
    public string leaderAlias;
    public string officerAlias;
    public string eliteAlias;
    public string memberAlias;
	
	/// <summary>
	/// joinType starts at 0, which matches none of the GuildJoinType constants (1 to 3), and the
	/// aliases start as empty strings rather than null.
	/// </summary>
	public OptionsSetting()
	{
		joinType = 0;
        leaderAlias = string.Empty;
        officerAlias = string.Empty;
        eliteAlias = string.Empty;
        memberAlias = string.Empty;
	}
	
	/// <summary>
	/// Compares all five settings by value; string == compares text, so two separately built but
	/// identical alias strings still count as equal. A null other throws on the first field access.
	/// </summary>
	public bool IsEqual(OptionsSetting other)
	{
		return 	joinType == other.joinType &&
				leaderAlias == other.leaderAlias &&
				officerAlias == other.officerAlias &&
				eliteAlias == other.eliteAlias &&
				memberAlias == other.memberAlias;
	}
	
	/// <summary>
	/// Copies other's five values into this existing instance; no new object is created and nothing
	/// is returned.
	/// </summary>
	public void Clone(OptionsSetting other)
	{
		this.joinType = other.joinType;
		this.leaderAlias = other.leaderAlias;
		this.officerAlias = other.officerAlias;
		this.eliteAlias = other.eliteAlias;
		this.memberAlias = other.memberAlias;
	}
	
	public void Log()
	{
		// Writes the five settings on one comma-separated line, in field order.
		FC.Debug.Log(joinType + ", " + leaderAlias + ", " + officerAlias + ", " + eliteAlias + ", " + memberAlias);
	}
}

public class CreateInfo
{
    public string name;
    public int joinType;
    public string desc;

    /// <summary>
    /// Clears name and desc to empty strings and joinType to 0, the same starting values
    /// OptionsSetting uses.
    /// </summary>
    public void Reset()
    {
		name = string.Empty;
		desc = string.Empty;
		joinType = 0;
    }
}

public class GuildRankType
{
	public const int TOTAL_MIGHT   = 1;
	public const int WEEKLY_MIGHT  = 2;
	public const int DAILY_MIGHT   = 3;		
}

public class GuildInitItem
{
	public int itemId;
	public int isCard;
	public int remainChances;
	public int mightPrice;
}

public class GuildNormalItem
{
	public int itemId;
	public int isCard;
	public int remainChances;
	public int maxChances;
	public int remainTime;
	public int mightPrice;
}

public class AllGuildShopItems
{
	public int isInGuild;
	public GuildInitItem[] initialItems;
	public GuildNormalItem[] normalItems;
}

/// <summary>
/// Presents both GuildInitItem and GuildNormalItem entries as one type, so shop code can list them
/// together and tell them apart with bIsNormal.
/// </summary>
public class GuildShopItem : GuildNormalItem
{
	public bool bIsInGuild;
	public bool bIsNormal;
	/// <summary>
	/// -1 marks an instance that no Init call has filled yet.
	/// </summary>
	public int itemCount = -1;
	
	/// <summary>
	/// GuildInitItem has no maxChances or remainTime, so this overload leaves those two fields as
	/// they were: 0 on a fresh instance, or the values from an earlier Init.
	/// </summary>
	public void Init(GuildInitItem item, bool isNormal, int count)
	{
		// A null entry is stored as -1 sentinels rather than rejected, so an empty slot can still
		// be shown.
		if (item == null)
		{
			itemId = -1;
			isCard = -1;
			remainChances = -1;
			mightPrice = -1;
		}
		else
		{
			itemId = item.itemId;
			isCard = item.isCard;
			remainChances = item.remainChances;
			mightPrice = item.mightPrice;
		}
		
		// bIsNormal comes from the caller, not from which overload ran, and bIsInGuild is never
		// set here.
		bIsNormal = isNormal;
		itemCount = count;
	}
	
	/// <summary>
	/// Same as the overload above, but it also copies maxChances and remainTime, and a null item
	/// sets those two to -1 as well.
	/// </summary>
	public void Init(GuildNormalItem item, bool isNormal, int count)
	{
		if (item == null)
		{
			itemId = -1;
			isCard = -1;
			remainChances = -1;
			maxChances = -1;
			remainTime = -1;
			mightPrice = -1;
		}
		else
		{
			itemId = item.itemId;
			isCard = item.isCard;
			remainChances = item.remainChances;
			maxChances = item.maxChances;
			remainTime = item.remainTime;
			mightPrice = item.mightPrice;
		}
		
		bIsNormal = isNormal;
		itemCount = count;
	}
}
