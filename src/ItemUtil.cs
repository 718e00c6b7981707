/*
 * Helpers for items that read and count through shared data stores and send item-use requests.
 * Item details and owned counts come from a linear scan of the "items" array in the "item" store,
 * matched on "id". Use requests are built by NetEventsFactory and passed to apiEndPoint.Service
 * together with the caller's callback. Slot usage joins two stores: stack limits from "gds" and
 * owned assets from "inventory". A missing store gives an empty or zero result instead of an
 * exception.
 */
#pragma warning disable 109
using System;
using System.Collections;
using System.Collections.Generic;
using FC.DS;
using FC.Net;
using Newtonsoft.Json.Linq;
using StringSplitOptions = System.StringSplitOptions;
using Hashtable = System.Collections.Hashtable;



public static class ItemUtil
{
    /// <summary>
    /// Always returns an ItemData, never null. When the store is missing or no entry matches, the
    /// caller gets a default-constructed object and has to tell that case apart itself.
    /// </summary>
    public static ItemData GetItemData(int itemID)
    {
        ItemData itemData = new ItemData();
        var ds = FC.Facade.Instance.dataStoreManager.GetDataStore("item");
        if (ds == null)
        {
            FC.Debug.LogError("Can not find DataStore(item)");
            return itemData;
        }
        var JsonArrays = ds.GetValue("items") as JArray;

        if (JsonArrays != null)
        {

            for (var i = 0; i < JsonArrays.Count; i++)
            {
				// The scan stops at the first entry whose id matches, so any later entry with the
				// same id is ignored.
				if (JsonArrays[i].Value<int>("id") == itemID)
				{
                    var itemObjectSub = JsonArrays[i] as JObject;
                    itemData.itemID = itemID;
                    itemData.itemName = itemObjectSub.Value<string>("itemName");
                    itemData.description = itemObjectSub.Value<string>("description");
                    itemData.itemCount = itemObjectSub.Value<int>("itemCount");
                    itemData.baseGem = itemObjectSub.Value<string>("baseGem");
                    itemData.discount = itemObjectSub.Value<int>("discount");
                    itemData.discountCountdown = itemObjectSub.Value<int>("discountCountdown");
                    itemData.downCount = itemObjectSub.Value<int>("downCount");
                    itemData.enable = itemObjectSub.Value<int>("enable");
                    itemData.points = itemObjectSub.Value<int>("points");
                    // imgID is read only when the key exists and its string form is non-empty.
                    // Otherwise imgID keeps its default, because converting an empty value to int
                    // would fail.
                    if(itemObjectSub.SelectToken("imgID")!=null)
                    {
                        string str = itemObjectSub.Value<string>("imgID");
                        if (!string.IsNullOrEmpty(str))
                        {
                            itemData.imgID = itemObjectSub.Value<int>("imgID");
                        }
                    }

                    // FixData runs only on a matched entry, never on the default object returned
                    // for a missing item.
                    itemData.FixData();

					return itemData;
				}
            }
        }
        return itemData;
    }

    /// <summary>
    /// Returns 0 both when the item is absent and when the store is missing, so 0 doesn't show
    /// whether the item exists.
    /// </summary>
    public static int GetItemCount(int itemId)
    {
        int count = 0;
        var ds = FC.Facade.Instance.dataStoreManager.GetDataStore("item");
        if (ds == null)
        {
            FC.Debug.LogError("Can not find DataStore(item)");
            return count;
        }
        var JsonArrays = ds.GetValue("items") as JArray;

        if (JsonArrays != null)
        {

            for (var i = 0; i < JsonArrays.Count; i++)
            {
                if (JsonArrays[i].Value<int>("id") == itemId)
                {
                    var itemObjectSub = JsonArrays[i] as JObject;
                    count = itemObjectSub.Value<int>("itemCount");
                    return count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// battleId is sent only when it is positive. When guildWave is true, the request also carries
    /// the guildWave flag and guildBattleId under the same battleId key.
    /// </summary>
    public static void UseItem(int itemID, global::FC.Action<FC.Net.Response> callback = null, int battleId=-1, int guildBattleId=-1, bool guildWave=false)
    {
        FC.Net.Request request = FC.Net.NetEventsFactory.CreateRequest("itemUse");
        // If the factory returns no request, nothing is sent and the callback is never invoked.
        if (request != null)
        {
            FC.Debug.Log("use item:" + itemID.ToString() + "!");

            request.AddData("itemId", itemID);
            if (battleId > 0)
            {
                request.AddData("battleId", battleId);
            }
            if (guildWave)
            {
                request.AddData("guildWave", guildWave);
                request.AddData("battleId", guildBattleId);
            }



            FC.Facade.Instance.apiEndPoint.Service(request, callback);
        }
    }

    /// <summary>
    /// Same flow as UseItem, but through the inventoryUse request, with no guild-wave options.
    /// </summary>
    public static void UseItemInventory(int itemID, global::FC.Action<FC.Net.Response> callback = null, int battleId = -1)
    {
        FC.Net.Request request = FC.Net.NetEventsFactory.CreateRequest("inventoryUse");
        if (request != null)
        {
            FC.Debug.Log("use item Inventory:" + itemID.ToString() + "!");
            request.AddData("itemId", itemID);
            if (battleId > 0)
            {
                request.AddData("battleId", battleId);
            }
            FC.Facade.Instance.apiEndPoint.Service(request, callback);
        }
    }

    public static void BuyShopItem(int itemID, global::FC.Action<FC.Net.Response> callback = null)
    {
    }

    /// <summary>
    /// The slot capacity is the slotNum of the first slotDetail entry; a missing inventory store
    /// gives 0.
    /// </summary>
    public static int GetCurrMaxSlotCount()
    {
        var ds = FC.Facade.Instance.dataStoreManager.GetDataStore("inventory") as DataStore;
        if (ds == null)
        {
            return 0;
        }
        int index = 0;
        var array= ds.GetValue("slotDetail") as JArray;
        int count = array[index].Value<int>("slotNum");
        return count;
    }

    /// <summary>
    /// Counts occupied inventory slots: each asset needs as many slots as its count spread over the
    /// item's stack limit from the gds table. Either store missing gives 0.
    /// </summary>
    public static int GetUsedSlotCount()
    {
        var dsInv = FC.Facade.Instance.dataStoreManager.GetDataStore("inventory");
        var dsGDS = FC.Facade.Instance.dataStoreManager.GetDataStore("gds");
        if (dsInv == null || dsGDS == null)
        {
            return 0;
        }

		Dictionary<int,int> IDToMaxCount = new Dictionary<int, int>();
        var arrItem = dsGDS.GetValue("item") as JArray;
        if (arrItem != null)
        {
            for (var i = 0; i < arrItem.Count; i++)
            {
				int itemId = arrItem[i].Value<int>("itemId");
				int stack = arrItem[i].Value<int>("stack");
				// Dictionary.Add throws on a repeated key, so this map needs itemId to be unique
				// within the gds item array.
				IDToMaxCount.Add(itemId, stack);
            }
        }

        int totalSlotCount = 0;
        var arrAssets = dsInv.GetValue("assets") as JArray;

        // Each asset is matched to a stack limit through its subType, which is used as the item
        // id.
        for (var i = 0; i < arrAssets.Count; i++)
        {
			int itemId = arrAssets[i].Value<int>("subType");
			int count = arrAssets[i].Value<int>("count");
			// Items missing from the gds table keep maxCount 0, and the else branch below counts
			// them as exactly one slot, whatever their count.
			int maxCount = 0;
			if (IDToMaxCount.ContainsKey(itemId))
			{
				maxCount = IDToMaxCount[itemId];
			}
			
			// Split stacks are counted by ceiling division. For example, count 25 with stack 10
			// gives 2 + 1 = 3 slots. A count equal to the stack counts as 1.
			if (count > maxCount && maxCount != 0)
			{
				int mod = count % maxCount;
				int quo = count / maxCount;
				totalSlotCount += quo;

				if (mod > 0)
				{
					totalSlotCount ++;
				}
			}
			else
			{
				totalSlotCount ++;
			}
        }
        return totalSlotCount;
    }
}
