/*
 * Read-only accessors for the current player's fields in the "playerinfo" store, plus a level-up
 * check. Each property looks the store up again on every access and falls back to a fixed default
 * when the store is missing. The defaults are 0, an empty string, false, 1 for maxAP, maxBP and
 * uid, or null. curRealTimeAP and curRealTimeBP project the current points from the stored value,
 * recovery speed and last recovery time. The level-up check compares level against a static
 * baseline that OnLoginIn and ResetLastLevel set.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using FC.DS;
using Newtonsoft.Json.Linq;
using UnityEngine;
using StringSplitOptions = System.StringSplitOptions;

public static class PlayerInfoUtil
{
    /// <summary>
    /// Baseline level used by IsLevelUp. It only changes when OnLoginIn or ResetLastLevel copies
    /// the current level into it.
    /// </summary>
    private static int LastLevel=0;

    public static void OnLoginIn()
    {
        LastLevel = level;
    }

    /// <summary>
    /// Stays true after a level gain until ResetLastLevel moves the baseline up, so callers reset
    /// it once they have handled the level-up.
    /// </summary>
    public static bool IsLevelUp()
    {
        if(LastLevel < level)
        {
            return true;
        }

        return false;
    }

    public static void ResetLastLevel()
    {
          LastLevel = level;
    }

	/// <summary>
	/// 玩家信息数据对象
	/// </summary>
	public static FC.DS.DataStoreJson playerInfoDS
	{
		get
		{
			return FC.Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as FC.DS.DataStoreJson;
		}
	}

	/// <summary>
	/// 玩家信息实体
	/// </summary>
	public static JObject playerInfoObject
	{
		get
		{
			if (playerInfoDS != null)
			{
				// Returns the whole root object of the store, found through the empty key.
				return playerInfoDS.GetValue(string.Empty) as JObject;
			}
			return null;
		}
	}

	/// <summary>
	/// 等级
	/// </summary>
	public static int level
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("level");
			}
			return 0;
		}
	}

	/// <summary>
	/// 名字
	/// </summary>
	public static string name
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<string>("name");
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// 身上金子
	/// </summary>
	public static int gold
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("gold");
			}
			return 0;
		}
	}

	public static int gems
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("gems");
			}
			return 0;
		}
	}

	public static int curAP
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curAP");
			}
			return 0;
		}
	}

	/// <summary>
	/// 获取玩家当前时间的体力值
	/// </summary>
	public static int curRealTimeAP
	{
		get
		{
			if (playerInfoDS != null)
			{
				int cap = playerInfoDS.GetValue<int>("curAP");
				int map = playerInfoDS.GetValue<int>("maxAP");
				int recoverSpeed = playerInfoDS.GetValue<int>("recoverAPSpeed");
				int lastRecoveryTime = playerInfoDS.GetValue<int>("aptime");			
				// Adds one point for every recoverSpeed units of time elapsed since the last
				// recovery, then clamps the result to 0 to maxAP. For example, curAP 10, 125
				// elapsed and speed 60 give 10 + 2 = 12.
				int p = cap + (FC.Time.Now - lastRecoveryTime)/recoverSpeed;
				return Mathf.Clamp(p, 0, map);
			}
			return 0;
		}
	}

	public static int maxAP
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxAP");
			}
			// Falls back to 1, not 0, when the store is missing, as maxBP and uid below do.
			return 1;
		}
	}

	public static int curBP
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curBP");
			}
			return 0;
		}
	}

	/// <summary>
	/// 获取玩家当前时间的竞技场体力
	/// </summary>
	public static int curRealTimeBP
	{
		get
		{
			if (playerInfoDS != null)
			{
				int cbp = playerInfoDS.GetValue<int>("curBP");
				int mbp = playerInfoDS.GetValue<int>("maxBP");
				int recoverSpeed = playerInfoDS.GetValue<int>("recoverBPSpeed");
				int lastRecoveryTime = playerInfoDS.GetValue<int>("bptime");
				// Same projection as curRealTimeAP, using the BP fields and clamped to maxBP.
				int p = cbp + (FC.Time.Now - lastRecoveryTime)/recoverSpeed;
				return Mathf.Clamp(p, 0, mbp);
			}
			return 0;
		}
	}

	public static int maxBP
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxBP");
			}
			return 1;
		}
	}

	/// <summary>
	/// 是否锁定竞技场
	/// </summary>
	public static bool arenaLocked
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<bool>("arenaLocked");
			}
			return false;
		}
	}

	/// <summary>
	/// This value comes from the deck store through PartyUtil, not from playerinfo, so it doesn't
	/// depend on the playerinfo store.
	/// </summary>
	public static int totalCost
	{
		get
		{
            return PartyUtil.GetTeamBattleCost(DeckProxy.PartyType.QUEST);
		}
	}


	/// <summary>
	/// UID
	/// </summary>
	public static int uid
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("uid");
			}
			return 1;
		}
	}

	public static int points
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("points");
			}
			return 0;
		}
	}

	public static int exp
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("exp");
			}
			return 0;
		}
	}

	public static int race
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("race");
			}
			return 0;
		}
	}

	public static int currCardCount
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curCard");
			}
			return 0;
		}
	}

	public static int maxCardCount
	{
		get
		{
			if (playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxCard");
			}
			return 0;
		}
	}

    public static int guildMedallion
    {
        get
        {
            if (playerInfoDS != null)
            {
                return playerInfoDS.GetValue<int>("guildMights");
            }
            return 0;
        }
    }

    /// <summary>
    /// 成就列表
    /// </summary>
    public static Dictionary<string, int> achievments
    {
        get
        {
            // Returns null until the game-center data has been loaded.
            if (GameStateGameCenterDialog.mGameCenterData != null)
            {
                return GameStateGameCenterDialog.mGameCenterData.achievments;
            }
            return null;
        } 
    }

    public static Dictionary<string, int> leaderboard
    {
        get
        {
            if (GameStateGameCenterDialog.mGameCenterData != null)
            {
                return GameStateGameCenterDialog.mGameCenterData.leaderboard;
            }
            return null;
        }
    }

    /// <summary>
    /// Generic string lookup. It gives an empty string when the store is missing, while a missing
    /// key is left to the store's GetValue.
    /// </summary>
    public static string GetValueByKey(string key)
    {
        if (playerInfoDS != null)
        {
            return playerInfoDS.GetValue<string>(key);
        }
        return string.Empty;
    }
}
