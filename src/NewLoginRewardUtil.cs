/*
 * Data holders for the login-reward payload. NewLoginRewardVO wraps a RewardInterVO, which holds
 * the daily bonus list plus today's and tomorrow's entries. Each DailyBonusVO keeps its rewards as
 * raw JObjects rather than RewardVO.
 */
#pragma warning disable 109
using System.Collections.Generic;
using FC.DS;
using FC.Net;
using Newtonsoft.Json.Linq;

public class RewardVO
{
	public int subType;
	public int count;
	public int type;
	public JObject extra;
}

public class DailyBonusVO
{
	public int day;
	public JObject[] reward;
	public int qny;
}

public class RewardInterVO
{
    public List<DailyBonusVO> gds;
	public int todayGot;
	public DailyBonusVO today;
	public DailyBonusVO tomorrow;
	public int TimeInSecForVIP = -1;
}

public class NewLoginRewardVO
{
	public RewardInterVO loginReward;
}
