/*
 * Works out how many times a cost can be paid from the player's current holdings, and builds icon
 * keys, from JObject cost records that hold "type", "subType" and "count". CanPurchase sends item
 * costs to CanPurchaseItem, which reads the "inventory" store through GetItemCount, and resource
 * costs to CanPurchaseRes, which reads the "playerinfo" store. Both divide the amount held by the
 * unit cost with integer division, so the answer is a whole number of purchases. The class keeps
 * no state: every call fetches the data store again through Facade.Instance, so results follow the
 * latest stored values.
 */
using FC;
using FC.DS;
using FC.Net;
using FC.UI;
using Newtonsoft.Json.Linq;

public static class PropertyUtil
{
	//! battlePoint(type=1)
	public const int bpItemID = 1;
	//! actionPoint(type=1)
	public const int apItemID = 2;
	//! 竞技场(type=1) PvpTicket
	public const int arenaTicketID = 3;
	//! 抽卡券(type=1) GachaTicket
	public const int gachaTicketID = 4;
	//! 改名卡(type=1) NameChangeTicket
	public const int nameItemID = 5;
	//! 连续登录奖励 7日奖励(type=1)
	public const int streakOneDayItemID = 9;
	//! boss战(type=1) LvBossTicket
	public const int bossLevelItemId = 11;
	//! miniGameToken ( type = 1 )
	public const int miniGameTokenID = 12;
	//! 起源石神秘盒 ( type = 1 )
	public const int mistoryBox = 13;
	//! 家纹上传道具 ( type = 1 )
	public const int crestItemID = 14;
	//! 属性重置道具 ( type = 1 )
	public const int pointResetItemID = 17;
	//! 复活道具
	public const int playerReviveItemID = 30;

	//! 道具(type=1) Item
	public const int TypeItem = 1;
	//! 精灵(type=2) Card
	public const int TypeCard = 2;
	//! 个人资源(type=3) Resource
	public const int TypeRes = 3;
	//! 公会资源(type=4)
	public const int TypeGuildRes = 4;
	//! 公会物品(type=5)
	public const int TypeGuildItem = 5;
	
	//! AP(subType=1,type=3) curAP
	public const int SubTypeAP = 1;
	/// <summary>
	/// The remaining subtype codes apply to type 3 (TypeRes), and CanPurchaseRes and
	/// GetPurchaseIcon switch on them.
	/// </summary>
	public const int SubTypeBP = 2;
	public const int SubTypeExp = 3;
	public const int SubTypeGold = 4;
	public const int SubTypeFP = 5;
	public const int SubTypeGems = 6;
	public const int SubTypeMaxAP = 7;
	public const int SubTypeMaxBP = 8;
	public const int SubTypeLevel = 9;
	public const int SubTypeWood = 10;
	public const int SubTypeStone = 11;
	public const int SubTypePvpPoint = 12;

	//! 公会资源type=4 对应ID
	public const int SubTypeGuildGold = 1;
	/// <summary>
	/// These reuse the values 1 and 2, so they only mean guild resources when paired with
	/// TypeGuildRes (4).
	/// </summary>
	public const int SubTypeGuildMedallion = 2;


	// type, subType, count
	public static int CanPurchase(object cost)
	{
		// Any argument that is not a JObject, including null, logs an error and reports 0
		// purchases.
		JObject param = cost as JObject;
		if(param == null)
		{
			Debug.LogError("Bad Param in PropertyUtil:CanPurchase");
			return 0;
		}
		
		int type = param.Value<int>("type");
		int subType = param.Value<int>("subType");
		int count = param.Value<int>("count");
		

		// Cards (type 2) and every type other than 1 and 3 fall out of the switch and report 0.
		switch(type)
		{
		case TypeItem:
			return CanPurchaseItem(subType, count);
		case TypeCard:
			break;
		case TypeRes:
			return CanPurchaseRes(subType, count);
		}
		
		return 0;
	}
	
	public static int CanPurchaseItem(int id, int count)
	{
		// A zero or negative unit cost logs an error and returns 1 instead of dividing by zero.
		if(count <= 0)
		{
			Debug.LogError("Bad count number in CanPruchaseItem");
			return 1;
		}
		
		// Example: holding 7 of an item that costs 3 per purchase gives 7 / 3 = 2; an item that
		// cannot be found gives 0.
		int cur = GetItemCount(id);
		return cur / count;
	}
	
	public static int CanPurchaseRes(int subType, int count)
	{
		// The count is checked before the store is fetched, so a bad count returns 1 even when
		// "playerinfo" is missing.
		if( count <= 0)
		{
			Debug.LogError("Bad count number in CanPurchaseRes");
			return 1;
		}
		
		DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("playerinfo");
		if(ds == null)
		{
			Debug.LogError("Can not find DataStore playerinfo");
			return 0;
		}
		
		// Only AP, BP, gold, gems, friend points and level are divided here; Exp, MaxAP, MaxBP,
		// Wood, Stone and PvpPoint take the default and give 0. Example: 250 gold at 100 per
		// purchase gives 2.
		switch(subType)
		{
		case SubTypeAP:
			int curAP = ds.GetValue<int>("curAP");
			return curAP / count;
		case SubTypeBP:
			int curBP = ds.GetValue<int>("curBP");
			return curBP / count;
		case SubTypeGold:
			int gold = ds.GetValue<int>("gold");
			return gold / count;
		case SubTypeGems:
			int gems = ds.GetValue<int>("gems");
			return gems / count;
		case SubTypeFP:
			int fp = ds.GetValue<int>("friendPoint");
			return fp / count;
		case SubTypeLevel:
			int level = ds.GetValue<int>("level");
			return level / count;
		default:
			break;
		}
		
		return 0;
	}

	/// <summary>
	/// Returns true only for a JObject whose type is 3 and subType is 6; null or any other value
	/// gives false.
	/// </summary>
	public static bool IsGems(object cost)
	{
		JObject param = cost as JObject;
		if(param == null)
		{
			return false;	
		}
		int type = param.Value<int>("type");
		int subType = param.Value<int>("subType");
		if(type == PropertyUtil.TypeRes && subType == PropertyUtil.SubTypeGems)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Builds "group.key". Example: type 3, subType 4 gives "Resource.gold", and type 1, subType 11
	/// gives "Item.11". Both parts start empty, so an unlisted resource subtype gives "Resource."
	/// and an unknown type gives ".".
	/// </summary>
	public static string GetPurchaseIcon(int type, int subType)
	{
		string group = string.Empty;
		string key =string.Empty;
		
		switch(type)
		{
		case TypeItem:
			group = "Item";
			key = subType.ToString();
			break;
		case TypeCard:
			group = "Card";
			key = subType.ToString();
			break;
		case TypeRes:
			group = "Resource";
			switch(subType)
			{
			case SubTypeAP:
				key = "ap";
				break;
			case SubTypeBP:
				key = "bp";
				break;
			case SubTypeFP:
				key = "fp";
				break;
			case SubTypeExp:
				key = "exp";
				break;
			case SubTypeGems:
				key = "gems";
				break;
			case SubTypeGold:	
				key = "gold";
				break;
				
			}
			break;
		}
		
		return group + "." + key;
		
	}
	
	/// <summary>
	/// When the argument is not a JObject this returns an empty string, not the "." that the int
	/// overload would build.
	/// </summary>
	public static string GetPurchaseIcon(object cost)
	{
		JObject param = cost as JObject;
		if(param == null)
		{
			Debug.LogError("Bad Param in PropertyUtil:GetPurchaseIcon");
			return string.Empty;
		}
		
		int type = param.Value<int>("type");
		int subType = param.Value<int>("subType");
		return GetPurchaseIcon(type, subType);
	}

	/// <summary>
	/// Scans the "assets" array of the "inventory" store in order and returns the count of the
	/// first entry with type 1 and the given subType. A missing array and a missing entry both log
	/// a warning and return 0.
	/// </summary>
	public static int GetItemCount(int id)
	{
		DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("inventory");
		if(ds == null)
		{
			Debug.LogError("Can not find DataStore(Item)");
			return 0;
		}
		
		JArray list = ds.GetValue("assets") as JArray;
		if(list != null)
		{
			for(int i =0; i < list.Count; i++)
			{
				if(list[i].Value<int>("type") == TypeItem && list[i].Value<int>("subType") == id)
				{
					return list[i].Value<int>("count");
				}
			}
		}
		
		Debug.LogWarning("Can not find Item ID " + id);
		
		return 0;	
	}
}
