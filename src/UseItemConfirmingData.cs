/*
 * Carries the inputs of an item-use confirmation: the item, its text and cost, whether it can be
 * used, and a callback. The first two constructors take the one-bool ConfirmCallBack and a
 * UserItemType; the third takes the two-bool Action and leaves callBack null with NormalType. No
 * constructor sets bForceConfirm, buttonText, battleId, guildBattleId or guildWave.
 */
using System;


public class UseItemConfirmingData
{
	public enum UserItemType
	{
		NormalType,
		PlayerInfoType
	}

	public delegate void ConfirmCallBack(bool yes);

	public int itemID = -1;

	public string description = string.Empty;

	public int costNum;

	public bool bItemCanUse;

	public bool bForceConfirm;

	public UseItemConfirmingData.ConfirmCallBack callBack;

	public Action<bool, bool> confirmCallBack;

	public UseItemConfirmingData.UserItemType itemType = UseItemConfirmingData.UserItemType.NormalType;

	public string buttonText = string.Empty;

	/// <summary>
	/// battleId and guildBattleId start at -1 until assigned.
	/// </summary>
	public int battleId = -1;

	public int guildBattleId = -1;

	public bool guildWave = false;

	public UseItemConfirmingData(int itemID, string desc, int costNum, bool bItemCanUse, UseItemConfirmingData.ConfirmCallBack callBack = null, UseItemConfirmingData.UserItemType itemType = UseItemConfirmingData.UserItemType.NormalType)
	{
		this.itemID = itemID;
		this.description = desc;
		this.costNum = costNum;
		this.bItemCanUse = bItemCanUse;
		this.callBack = callBack;
		this.itemType = itemType;
	}

	/// <summary>
	/// Leaves description empty, costNum 0 and bItemCanUse false.
	/// </summary>
	public UseItemConfirmingData(int itemID, UseItemConfirmingData.ConfirmCallBack callBack = null, UseItemConfirmingData.UserItemType itemType = UseItemConfirmingData.UserItemType.NormalType)
	{
		this.itemID = itemID;
		this.callBack = callBack;
		this.itemType = itemType;
	}

	public UseItemConfirmingData(int itemID, string desc, int costNum, bool bItemCanUse, Action<bool, bool> confirmCallBack)
	{
		this.itemID = itemID;
		this.description = desc;
		this.costNum = costNum;
		this.bItemCanUse = bItemCanUse;
		this.confirmCallBack = confirmCallBack;
		this.callBack = null;
		this.itemType = UseItemConfirmingData.UserItemType.NormalType;
	}
}
