using System.Collections.Generic;

/// <summary>
/// Player profile fields. The names match the keys a JSON deserializer would map them from, so
/// renaming a field breaks that mapping.
/// </summary>
public class BasePlayerInfo
{
    public string uid;               // uid
    public string UDID;
    public string name;              // player name
    public int    createTime;        // createTime
    public int    clan;              // clan code
    public int    exp;               // current exp
    public int    lastExp;
    public int    nextExp;
    public int    level;             // level
    public int    gold;              // current gold
    public int    gems;              // current gems
    public int    curAP;             // current archer power
    public int    maxAP;             // maximum archer power
    public int    curBP;             // current battle power
    public int    maxBP;             // maximum battle power
    public int    maxCard;           // maximum card
    public int    curCard;           // current card
    public int    curFriend;         // current friend
    public int    maxFriend;         // maximum friend
    public int    friendPoint;       // friend point
    public int    points;            // pve points
    public int    fte;               // fte
    public int    rank;              // rank
    public string deckRank;          // deckRank
    public int    deckATK;           // deck base attack
    public int    deckHP;            // deck base HP

    public int    star;              // current star of the 3-card PVE BattleParty
    public int    hero;              // card id of the Hero card
    public int    heroImg;           // image id of the Hero card
    public int    recoverAP;
    public int    recoverBP;
    /// <summary>
    /// 180 s per AP means recovering 10 AP takes 1800 s, i.e. 30 minutes.
    /// </summary>
    public int    recoverAPSpeed = 180;  // recovery time (sec) of each AP
    /// <summary>
    /// 60 s per BP means recovering 10 BP takes 600 s.
    /// </summary>
    public int    recoverBPSpeed = 60;   // recovery time (sec) of each BP
    public int    totalCost;         // total cost of the 3-card PVE BattleParty
    public int    pvewin;            // PVE win
    public int    pvpwin;            // PVP win
    public int    pvplose;           // PVP lose
    public bool   arenaLocked;       // used to team deck
    public int    lifeTimeSpent;     // us dolloar
    public string lastPurchase;      // purchase time
    public string lastLogin;
    public string countryCode;
    public int    longestStreak;     // login days
    public int    uniqueCards;
    public int    maxSquad;
    public string dateJoined;
    public LevelUpVO  levelup;       // levelup to show RewardsLayer
    public string facebookId;        // facebook id, support account bind yet
    public string gamecenterId;
    
    /// <summary>
    /// Completion state of each achievement, compared with local data to decide whether a newly
    /// completed achievement needs a popup.
    /// </summary>
    public Dictionary<string, int> achievments;	//各种成就的完成情况。可以对比本地数据来判断是否有新完成的成就要弹窗
	/// <summary>
	/// Rank in each leaderboard, compared with local data to decide whether a leaderboard entry
	/// needs updating.
	/// </summary>
	public Dictionary<string, int> leaderboard;	//各种天梯的名次记录。可以对比本地数据来判断是否要更新天梯条目
        
    public DeckItemVO leaderCard;           // my leader card
    public S_PlyaerInfoFix fixData;         // fix data
    public UnlockDataVO[] unlockData;       // unlock camp icon

    public int pvp;
    /// <summary>
    /// Defaults to 1 if the data never sets it.
    /// </summary>
    public int worldId = 1;
    /// <summary>
    /// -1 is the starting value before any mail count is received.
    /// </summary>
    public int newMail = -1;
    public bool eventCenter = true;
    public int wood;
    public int stone;
    public int kingdom;
    public int castlesNumber;
    public int guildStatus;
    public bool firstEventCenterPop;
    public int eventCenterVersion;
}

public class UnlockDataVO
{
    public bool unlock;
    public int  unlockID;       // current unlocked camp
    public UnlockCondition[] conditions; // unlock camp conditions
}

public class UnlockCondition
{
    public int count;   // value
    public UnlockConditionExtra extra; // condition
}

public class UnlockConditionExtra
{
    public int type;    // cond type
    public int subtype; // cond subtype
}

public class LevelUpVO
{
    public int  maxCardChange;          // maxcard
    public int  pointsChange;           // pvepoints
    public int  APChange;               // up archer power
    public int  BPChange;               // up battle power
    public LevelUpExtraVO rewards;
}

public class LevelUpExtraVO
{
    public LevelUpRewardItemVO[] extra;
}

public class LevelUpRewardItemVO
{
    public int type;
    public int subtype;
    public int count;
}

/// <summary>
/// Data passed to the profile view. isOtherPlayer marks a profile that belongs to someone other
/// than the local player.
/// </summary>
public class PlayerInfo
{
    public BasePlayerInfo info;
    public OtherGuildInfo guild;
    public bool useSpecialBack=true;
    public bool isOtherPlayer=false;    
}

public class OtherGuildInfo
{
    public string guildName;

    public int crestShapeId;
    public int crestStyleId;
    public int crestBaseColor;
    public int crestPrimaryColor;
    public int crestEmblem;
}
