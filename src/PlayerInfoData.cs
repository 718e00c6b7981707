/// <summary>
/// Holds integer codes for data kinds as constants, with item 1, card 2 and player info 3.
/// </summary>
public class GDS_TYPE{
	public const int T_ITEM = 1;
	public const int T_CARD = 2;
	public const int T_PLAYERINFO = 3;
}


/// <summary>
/// Values 1 through 9 match the subType codes that PropertyUtil and RewardBaseOldVO test for type
/// 3.
/// </summary>
public class PLAYER_SUBTYPE{
	public const int ST_CUR_AP = 1;
	public const int ST_CUR_BP = 2;
	public const int ST_EXP = 3;
	public const int ST_GOLD = 4;
	public const int ST_FRIEND_POINT = 5;
	public const int ST_GEMS = 6;
	public const int ST_MAX_AP = 7;
	public const int ST_MAX_BP = 8;
	public const int ST_LEVEL = 9;

	public const int ST_WOOD = 19;
	public const int ST_STONE = 20;
	public const int ST_PVP = 21;
}
