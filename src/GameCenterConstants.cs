/*
 * Holds string keys for successful sign-in, achievement and leaderboard updates, each equal to its
 * own name.
 */
using UnityEngine;

public class GameCenterConstants
{
	public const string AC_ON_AUTH_OK = "AC_ON_AUTH_OK";
	
	public const string AC_ON_ACHIEVEMENT_UPDATE_OK = "AC_ON_ACHIEVEMENT_UPDATE_OK";
	
	public const string AC_ON_LEADERBOARD_UPDATE_OK = "AC_ON_LEADERBOARD_UPDATE_OK";
}
