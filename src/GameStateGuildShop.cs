/*
 * Runs the guild shop screen. On entry it turns the AllGuildShopItems payload into a list of
 * GuildShopItem rows, stores that list in a data store and links it to the scroll list, then wires
 * the side and close buttons. A row's buy action checks the player's guild medallions against
 * count times price before it sends the initial-item or normal-item purchase request. The server
 * reply comes back through OnNetEvent, which refreshes the matching row when the purchase
 * succeeded. Callers can set the static select field before entry to pick an item to scroll to;
 * OnLeave clears it, deletes the data store and pops the screen.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

using FC;
using FC.Net;
using FC.UI;
using FC.DS;
using FC.State;

class GameStateGuildShop : GameState
{
    public const string StateName = "GuildShop";

    //////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////
    #region GameState Overrides
    public override string id { get { return StateName; } }

    public override void Initialize()
    {

    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnEnter(object data)
    {
        shopItemsData = data as AllGuildShopItems;

        // Without a payload, no screen is built and the data store is not registered.
        if (data == null)
        {
            FC.Debug.LogWarning("Shit! Man, GuildShopItem data is null.. From GameStateGuildShop..");
            return;
        }

        RegisterDataStore();

        UIScreen screen = base.CreateScreen(StateName);
        itemList = screen.GetUINode("ShopItemList");

        GuildShopItemDataList itemDataList = new GuildShopItemDataList();
        // isInGuild must be 1 for a member; any other value marks every row as not in the guild.
        bool bInGuild = (1 == shopItemsData.isInGuild) ? true : false;

        if (shopItemsData.initialItems != null)
        {
            foreach (GuildInitItem item in shopItemsData.initialItems)
            {
                GuildShopItem itemdata = new GuildShopItem();
                itemdata.bIsInGuild = bInGuild;

                // Card items keep -1 as their held count, and every other item takes the player's
                // current count of that itemId.
                int count = -1;

                if (item.isCard == 0)
                {
                    count = PropertyUtil.GetItemCount(item.itemId);
                }

                // Initial items pass false and normal items below pass true, and BuyGuildShopItem
                // later uses bIsNormal to choose which request to send.
                itemdata.Init(item, false, count);
                itemDataList.list.Add(itemdata);
            }
        }

        if (shopItemsData.normalItems != null)
        {
            foreach (GuildNormalItem item in shopItemsData.normalItems)
            {
                GuildShopItem itemdata = new GuildShopItem();
                itemdata.bIsInGuild = bInGuild;

                int count = -1;

                if (item.isCard == 0)
                {
                    count = PropertyUtil.GetItemCount(item.itemId);
                }

                itemdata.Init(item, true, count);
                itemDataList.list.Add(itemdata);
            }
        }


        // The rows are written under the key list, which is the path the custom list link below
        // reads.
        DataStore ds = GetDataStore(DataStore_GuildShopItems);

        if (ds != null)
        {
            ds.SetValue("list", itemDataList.list);
        }

        // Each row's EventClickGuildItemBuy action calls BuyGuildShopItem with that row and the
        // chosen count.
        UICustomListLink.Link<GuildShopItemDataLink>(itemList, DataStore_GuildShopItems, "list").actions.On<GuildShopItem, int>("EventClickGuildItemBuy", BuyGuildShopItem);

        UILabel id_Card = screen.GetUINode("ID_Card") as UILabel;

        UIGeneralNodeLink.Link(id_Card, "playerinfo", string.Empty, () =>
        {
            // Shows the held and maximum card counts, for example 45/100.
            return PlayerInfoUtil.currCardCount.ToString() + "/" + PlayerInfoUtil.maxCardCount.ToString();
        });

        UILabel guildMights = screen.GetUINode("guildMightNum") as UILabel;
        UIGeneralNodeLink.Link(guildMights, "playerinfo", "guildMights");

        PushScreen(screen, 10);

        //right side summon & shop panel
        UINode uiRef = screen.GetUINode("BtnRef");

        UIReference pnlRight = uiRef as UIReference;

        UINode summonBtn = pnlRight.refObject.GetUINode("SummonBtn");

        UIEventListener.Get(summonBtn.gameObject).onClick = OnClickSummon;

        UINode shopBtn = pnlRight.refObject.GetUINode("ShopBtn");

        UIEventListener.Get(shopBtn.gameObject).onClick = OnClickShop;

        UIButtonSliced guildShopBtn = pnlRight.refObject.GetUINode("GuildShopBtn") as UIButtonSliced;
        // Giving the guild shop button its pressed look in both the normal and sliced states marks
        // it as the current page.
        guildShopBtn.normalSliceData = guildShopBtn.pressSliceData;
        guildShopBtn.slicedData = guildShopBtn.pressSliceData;

        UINode closeBtn = screen.GetUINode("close");
        UIEventListener.Get(closeBtn.gameObject).onClick = OnClickClose;

        SetMenuAndBackground();

		// A nonzero select scrolls the list to the first row with that itemId; if no row matches,
		// the focus is left alone.
		if (select != 0) 
		{
			GuildShopItemDataList sid = GetDataStore(DataStore_GuildShopItems).GetValue(string.Empty) as GuildShopItemDataList;
			if (sid != null && sid.list != null) 
			{
				for (int i = 0; i < sid.list.Count; i++) 
				{
					if(sid.list[i].itemId == select)
					{
						UIScrollList scrollList = itemList as UIScrollList;
						scrollList.focus = i;
						break;
					}
				}
			}
		}
    }

	public static int select = 0;

    protected override void OnLeave()
    {
		// Cleared so that a later visit does not scroll to the same item again.
		select = 0;
        UnregisterDataStore();

        PopScreen(10);

        DisableState("menu");
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case ("buyGuildShopInitialItem"):
                {
                    JObject obj = data as JObject;
                    // Both purchase replies carry the same fields and take the same path. A failed
                    // purchase is still reported as handled but changes nothing on screen.
                    bool buySuccess = obj.Value<bool>("buySuccess");
                    int itemId = obj.Value<int>("itemId");
                    int remainChances = obj.Value<int>("remainChances");

                    if (buySuccess)
                    {
                        UpdateItemUI(itemId, remainChances);
                    }
                    return true;
                }
            case ("buyGuildShopNormalItem"):
                {
                    JObject obj = data as JObject;

                    bool buySuccess = obj.Value<bool>("buySuccess");
                    int itemId = obj.Value<int>("itemId");
                    int remainChances = obj.Value<int>("remainChances");

                    if (buySuccess)
                    {
                        UpdateItemUI(itemId, remainChances);
                    }
                    return true;
                }
            default:
                return false;
        }
    }

    protected override void OnContinued(string prevID)
    {
        // Reapplies the menu, chat and background setup when this state becomes active again.
        SetMenuAndBackground();
    }
    #endregion GameState Overrides
    //////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////
    public string DataStore_GuildShopItems = "DataStoreGuildShopItems";

    //////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////
    #region private funcs

    void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("inventory", "sidebar.chrome.inventory", "GotoInventory", null);
        menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null);
        // The sidebar offers inventory and back plus the buy-gems option, and the chat dialog is
        // hidden while the shop is shown.
        menuData.bShowBuyGems = true;
        ActiveState("menu", menuData, true);

        DisableState("ChatDialoge");

        ActiveState("Background", "Art/Common/background/common_bg", true);
    }

    void RegisterDataStore()
    {
        base.CreateDataStoreClass<GuildShopItemDataList>(DataStore_GuildShopItems);
    }

    void UnregisterDataStore()
    {
        DeleteDataStore(DataStore_GuildShopItems);
    }

    void OnClickClose(GameObject obj)
    {
        GotoState("chrome");
    }

    void OnClickSummon(GameObject obj)
    {
        Module.Goto("summon", null);
    }

    void OnClickShop(GameObject obj)
    {
        Module.Goto("shop", null);
    }

    #endregion private funcs
    //////////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////
    #region Event Related
    public void BuyGuildShopItem(GuildShopItem itemData, int count)
    {
        if (itemData == null)
        {
            return;
        }

        // Example: buying 3 of an item priced 50 needs 150 medallions; with only 100 held, the
        // player gets an OK-only tip and no request is sent.
        int totalPrice = count * itemData.mightPrice;

        if (PlayerInfoUtil.guildMedallion < totalPrice)
        {
            string content = StringUtil.GetString("guild.guildshop.confirm.BuyTip");
            ConfirmDialogeData dataConfirm = new ConfirmDialogeData(content,
                                                     string.Empty,
                                                     ConfirmDialogeData.ButtonFlag.OK,
                                                     null);

            GameState.PushState("confirmDialoge", dataConfirm);
            return;
        }

        // bIsNormal picks the normal-item or the initial-item request. Both send itemId, itemCount
        // and isCard, and the reply returns through OnNetEvent.
        if (itemData.bIsNormal)
        {
            FC.Net.Request request = GameState.GetRequest("buyGuildShopNormalItem");

            if (request != null)
            {
                request.AddData("itemId", itemData.itemId);
                request.AddData("itemCount", count);
                request.AddData("isCard", itemData.isCard);

                GameState.SendRequest(request, null);
            }
            
        }
        else
        {
            FC.Net.Request request = GameState.GetRequest("buyGuildShopInitialItem");

            if (request != null)
            {
                request.AddData("itemId", itemData.itemId);
                request.AddData("itemCount", count);
                request.AddData("isCard", itemData.isCard);

                GameState.SendRequest(request, null);
            }
        }
    }

    void UpdateItemUI(int itemId, int remainChances)
    {
        if (itemList != null)
        {
            // Searches the live row components rather than the data store, and refreshes only the
            // first row with the matching itemId, using the player's current count and the
            // server's remaining chances.
            GuildShopItemDataLink[] shopItems = itemList.GetComponentsInChildren<GuildShopItemDataLink>();
            foreach (GuildShopItemDataLink item in shopItems)
            {
                if (item.itemId == itemId)
                {
                    int cardCount = PropertyUtil.GetItemCount(item.itemId);
                    item.UpdateUI(cardCount, remainChances);
                    break;
                }
            }
        }
        return;
    }
    #endregion Event Related
    //////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////
    #region variables
    AllGuildShopItems shopItemsData = null;

    UINode itemList = null;

    public static AllGuildShopItems shopData;
    #endregion variables
    //////////////////////////////////////////////////////////////////////////
}
