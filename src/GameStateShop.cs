/*
 * Runs the item shop screen. On entry it fills a private data store with the shared item store's
 * entries whose client_enable is 1, binds header counters and the scroll list, sets up the menu,
 * pushes the screen on layer 10 and reports a visit. The static select picks an item to focus and
 * is reset on leave. Net replies keep the list in step: itemBuy refreshes one entry's held count,
 * and getItemsNew replaces the item store and reloads the shop. ShopItemDataLink rows call
 * BuyItems and GoToGemShop on this state.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.UI;
using FC.Net;
using FC.State;

class GameStateShop : FC.State.GameState {

	public const string StateName = "shop";
	public override string id {get{ return StateName;}}
	/// <summary>
	/// Item id to focus when the shop opens, with 0 meaning none; OnLeave clears it.
	/// </summary>
	public static int select = 0;

	public override void Initialize ()
	{
	}

	public override void Dispose ()
	{
		base.Dispose ();
	}

	public string DataStore_ShopItems = "DataStoreShopItems";
	private ShopItemsData[]	allShopItemsList;

	protected override void OnEnter (object data)
	{
		// The private store must exist and be filled before the scroll list is linked to it
		// further down.
		RegisterDataStore ();
		InitDataStore ();

		UIScreen screen = CreateScreen (StateName);
		UIReference refNodeLeftTop = screen.GetUINode("TitleRef") as UIReference;
		UINode nodeLeftTop = refNodeLeftTop.refObject;
		UINode nodeFriendPoint = nodeLeftTop.GetUINode("ID_Charm");
		UINode nodeSummonStone = nodeLeftTop.GetUINode("ID_SummonStone");
		UILabel nodeUsedInventoryCount = nodeLeftTop.GetUINode ("ID_Card") as UILabel;
		UINode card_num = nodeLeftTop.GetUINode ("Card_Num");
		if(null != card_num) {
			card_num.gameObject.SetActive(false);
		}
		UIGeneralNodeLink.Link (nodeFriendPoint, "playerinfo", "friendPoint");
		DataStore itemdata = Facade.Instance.dataStoreManager.GetDataStore("item");
		JArray items = itemdata.GetValue("items") as JArray;
		// The summon stone counter binds to the position of the itemId 4 entry in the item store's
		// items array, e.g. items[2].itemCount when it is third.
		for (int i = 0; i < items.Count; i++){
			int itemId = items [i].Value<int> ("itemId");
			if(itemId == 4){
				string path = "items[" + i.ToString() + "].itemCount";
				UIGeneralNodeLink.Link (nodeSummonStone, "item", path);
			}
		}

		// The inventory label is computed as used slots over max slots, e.g. 12/50.
		UIGeneralNodeLink.Link (nodeUsedInventoryCount, "inventory", string.Empty, () => {
			return ItemUtil.GetUsedSlotCount().ToString() + "/" + ItemUtil.GetCurrMaxSlotCount().ToString();
		});
		UINode closeBtn = screen.GetUINode("close");
		UIEventListener.Get(closeBtn.gameObject).onClick= OnClickClose;

		UIReference refbtn = screen.GetUINode("BtnRef") as UIReference;
		UINode btnSet = refbtn.refObject;
		UINode summonBtn = btnSet.GetUINode("SummonBtn");
		UIEventListener.Get (summonBtn.gameObject).onClick = OnClickSummon;
		UINode shopBtn = btnSet.GetUINode("ShopBtn");
		UIEventListener.Get (shopBtn.gameObject).onClick = OnClickShop;
		UINode guildShopBtn = btnSet.GetUINode("GuildShopBtn");
        UIEventListener.Get(guildShopBtn.gameObject).onClick = OnClickGuildShop;
		// The shop button's normal slices are replaced by its pressed ones, so it stays drawn as
		// pressed here; its click handler is empty.
		UIButtonSliced stackBtn = shopBtn as UIButtonSliced;
		stackBtn.normalSliceData = stackBtn.pressSliceData;
		stackBtn.slicedData = stackBtn.pressSliceData;
		
		UIScrollList nodeScrollList = screen.GetUINode("ShopItemList") as UIScrollList;
		UICustomListLink.Link<ShopItemDataLink>(nodeScrollList,DataStore_ShopItems,"list");

		SetMenuAndBackground();
		PushScreen(screen, 10);

		//发送埋点信息
		sendBIRequest ();
		#region 有指定选择的物品
		// Only the default case exists: it focuses the first list row whose itemId matches select
		// and leaves focus alone if none matches.
		if(0 != select) {
			int do_select_item = select;
			switch(do_select_item) {
			
			default: {
				ShopItemsDataList list = GetDataStore(DataStore_ShopItems).GetValue(string.Empty) as ShopItemsDataList;
				if(null != list && null != list.list) {
					for(int i = 0; i < list.list.Count; ++i) {
						if(list.list[i].itemId == do_select_item) {
							nodeScrollList.focus = i;
							break;
						}
					}
				}
			}
				break;
			}
		}
		#endregion
	}

	protected override void OnLeave ()
	{
		// Teardown mirrors OnEnter: it clears select, pops layer 10, disables the menu and deletes
		// the private store.
		select = 0;
		PopScreen (10);
		DisableState ("menu");
		UnregisterDataStore();
	}

	protected override void OnContinued (string prevID)
	{
		// Returning from a pushed state reapplies this shop's menu and background.
		SetMenuAndBackground();

	}
	
	void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
		menu.AddMenuItem("inventory", "sidebar.chrome.inventory", "GotoInventory" );

		menu.AddMenuItem("back", "sidebar.common.back", "GotoChrome" );

		menu.bShowBuyGems = true;

		DisableState ("ChatDialoge");
		
		ActiveState ("menu", menu);

		ActiveState( "Background", "Art/Common/background/common_bg" );
	}

	public override bool OnNetEvent (string id, JToken data)
	{

		switch (id) {
		// An itemBuy reply names the bought item, whose held count is then refreshed in the list;
		// returning true marks the event handled.
		case "itemBuy":
			JObject jo = data as JObject;
			int itemId=jo.Value<int>("itemId");
			UpdateDsItemHaveNums(itemId);
			return true;	
		case "getItemsNew":
			DataStore itemdata = GetDataStore("item");
			// getItemsNew replaces the whole item store, then goes to this shop state again.
			itemdata.SetValue(string.Empty, data.ToString());
			GotoState(StateName, id, false);
			return true;
		default:
			break;
		}
		return false;
	}

	private void RegisterDataStore() {
		CreateDataStoreClass<ShopItemsDataList>(DataStore_ShopItems);
	}

	private void UnregisterDataStore() {
		DeleteDataStore(DataStore_ShopItems);
	}

	void InitDataStore()
	{
		// The items JSON is turned into text and parsed into ShopItemsData, so the list holds its
		// own objects rather than the store's tokens.
		allShopItemsList = JSON.ParseObject<ShopItemsData[]>(GetDataStore("item").GetValue("items").ToString());
		List<ShopItemsData> dataList = new List<ShopItemsData>();
		DataStore tmpDs = GetDataStore (DataStore_ShopItems);
		foreach(var data in allShopItemsList){

			if(data.client_enable == 1){
				dataList.Add(data);
			}
		}

		tmpDs.SetValue ("list", dataList);
	}

	//刷新DS_ShopItems中对应ItemID物品的拥有数量
	void UpdateDsItemHaveNums(int itemId)
	{
		// Only the first entry with this id is updated, its count taken from ItemUtil, and
		// NotifyChanged redraws the linked list; no match leaves the store untouched.
		DataStore tmpDs = GetDataStore (DataStore_ShopItems);
		if (tmpDs != null) {
			var itemsDS = tmpDs.GetValue("list") as List<ShopItemsData>;

			foreach(var item in itemsDS)
			{
				if(item.itemId == itemId)
				{
					item.itemCount = ItemUtil.GetItemCount(item.itemId);
				
					tmpDs.NotifyChanged(null);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Sends the purchase; the itemBuy reply is handled in OnNetEvent.
	/// </summary>
	public void BuyItems(int itemID,int itemCount)
	{
		Request req = GetRequest("itemBuy");
		req.AddData("itemId",itemID);
		req.AddData("itemCount",itemCount);
		SendRequest(req);
	}

	public void GoToGemShop()
	{
		Module.Goto("payment", null);
		SoundHelper.PlaySFX("UI/BuyGem");
	}

	private void OnClickClose(GameObject obj) {
		GotoState ("chrome");
	}
	private void OnClickSummon(GameObject obj) {
		Module.Goto("summon", null);
	}
	private void OnClickShop(GameObject obj) {
	}
    private void OnClickGuildShop(GameObject obj)
    {
        // If GetRequest gives null, nothing is sent.
        Request req = GetRequest("getGuildShopItems");
        if(req != null)
            SendRequest(req);
    }

	/// <summary>
	/// Reports the visit with a shopVisit request, skipped when GetRequest gives null.
	/// </summary>
	void sendBIRequest()
	{
		Request req = GetRequest("shopVisit");
		if(req != null)
			SendRequest(req);
	}
}
