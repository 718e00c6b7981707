/*
 * Login reward entry that adds times, a getted flag and a gold test (type 3, subtype 4).
 */
using UnityEngine;


public class LoginRewardVO : RewardBaseOldVO {
	public int times;
	public bool getted;

	public bool isGold{
		get{
			return this.type==3 && this.subtype==4;
		}
	}
}
