/*
 * Renders one row of the shop list and lets the player pick a quantity and buy. OnDataChanged
 * caches the row's child nodes once, fills them from a ShopItemsData, resets the quantity to 1 and
 * hooks the minus, plus and buy handlers. The shown price follows quantity times unit price. On
 * buy, the player's gems are read from the playerinfo store, and the shop state either sends the
 * purchase or opens the gem shop.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.UI;

//道具商店界面
public class ShopItemDataLink : UIDataLink
{
    private UINode _shopItemNode;
    private int _curPlayerHaveGems;
    /// <summary>
    /// Quantity chosen for purchase; the minus button keeps it at 1 or more, and each data change
    /// resets it to 1.
    /// </summary>
    private int _curBuyItemCount = 1;
    private int _itemPriceGems;
    private int _itemID;
    private UILabel _itemPrice;
    private UILabel _itemName;
    private UILabel _itemCount;
    private UILabel _buyItemCount;
    private UILabel _itemDesc;
    private UIButton _minusBtn;
    private UIButton _plusBtn;
    private UIPanel _buyItemPanel;
    private UIPanel _itemTip;
    private UIReference _itemIcon;

    public override void OnDataChanged(object data)
    {
        initUIElement();

        ShopItemsData shopUnitData = data as ShopItemsData;

        // Only the text after the first colon of baseGem is kept; with no colon IndexOf gives -1
        // and the whole string is used, so "a:50" and "50" both give 50. int.Parse then needs a
        // whole number.
        string gemTmp = shopUnitData.baseGem.ToString();
        int stringlenght = gemTmp.IndexOf(":");
        string realValue = gemTmp.Substring(stringlenght + 1);

        _itemPrice.SetData(realValue);
        _itemPriceGems = int.Parse(realValue);

        _curBuyItemCount = 1;
        _buyItemCount.SetData(1);

        string itemID = shopUnitData.itemId.ToString();
        CommonItemDataLink.SetItemID(_itemIcon, shopUnitData.itemId,false,1);
        _itemID = int.Parse(itemID);


        string itemName = StringUtil.GetString("item.name."+itemID);
        _itemName.SetData(itemName);
        string itemDesc = StringUtil.GetString ("item.desc."+itemID);
        _itemDesc.SetData (itemDesc);
        _itemCount.SetData(shopUnitData.itemCount);

        getPlayerHaveGems();

        // Handlers are hooked in the order minus, plus, buy; a missing node stops the hookup
        // there, so later buttons get no handler.
        if(_minusBtn == null)
            return;

        UIEventListener listenerTmp = UIEventListener.Get(_minusBtn.gameObject);
        listenerTmp.onClick = onMinusBtnClick;

        if(_plusBtn == null)
            return;

        listenerTmp = UIEventListener.Get(_plusBtn.gameObject);
        listenerTmp.onClick = onPlusBtnClick;

        if(_buyItemPanel == null)
            return;

        listenerTmp = UIEventListener.Get(_buyItemPanel.gameObject);
        listenerTmp.onClick = onBuyItems;
    }

    private void initUIElement()
    {
        // Lookups run only while _shopItemNode is null, so child nodes are cached on first use;
        // with no UINode on this object every cached field stays null.
        if (_shopItemNode == null)
        {
            _shopItemNode = gameObject.GetComponent<UINode>();

            if (_shopItemNode == null)
                return;

            _itemPrice = _shopItemNode.GetUINode("ItemPrice") as UILabel;
            _itemName = _shopItemNode.GetUINode("ItemName") as UILabel;
            _itemCount = _shopItemNode.GetUINode("CurItemNum") as UILabel;
            _buyItemCount = _shopItemNode.GetUINode("buyItemCount") as UILabel;
            _minusBtn = _shopItemNode.GetUINode("Amount_Minus_Button") as UIButton;
            _plusBtn = _shopItemNode.GetUINode("Amount_Plus_Button") as UIButton;
            _buyItemPanel = _shopItemNode.GetUINode("BuyItem") as UIPanel;
            _itemIcon = _shopItemNode.GetUINode("ItemIcon") as UIReference;
            _itemDesc = _shopItemNode.GetUINode("ItemDesc") as UILabel;

            UILabel YouHave = _shopItemNode.GetUINode ("Item_YouHave") as UILabel;

            string YouHaveStr = StringUtil.GetString("item.youHave");

            YouHave.SetData (YouHaveStr);
        }
    }

    private void onMinusBtnClick(GameObject obj)
    {
        if (_curBuyItemCount <= 1)
            _curBuyItemCount = 1;
        else
            _curBuyItemCount--;

        _buyItemCount.SetData(_curBuyItemCount.ToString());
        // The shown price is quantity times unit price, e.g. 3 at 50 gives 150.
        int needCost = _curBuyItemCount * _itemPriceGems;
        _itemPrice.SetData(needCost);
    }

    private void onPlusBtnClick(GameObject obj)
    {
        // No upper limit is applied here; whether the total is affordable is checked only when
        // buying.
        _curBuyItemCount++;
        _buyItemCount.SetData(_curBuyItemCount.ToString());
        int needCost = _curBuyItemCount * _itemPriceGems;
        _itemPrice.SetData(needCost);
    }

    private void onBuyItems(GameObject obj)
    {
        // Gems are reread first so the check uses the current balance rather than the one from the
        // last data change.
        getPlayerHaveGems();
        int reqGem = _itemPriceGems * _curBuyItemCount;
        // A cost equal to the balance counts as affordable and goes to BuyItems.
        if (reqGem > _curPlayerHaveGems)
        {
            GameStateShop gamestate = Facade.Instance.stateManager.GetState("shop") as GameStateShop;
            gamestate.GoToGemShop();
        }
        else
        {
            GameStateShop gamestate = Facade.Instance.stateManager.GetState("shop") as GameStateShop;
            gamestate.BuyItems(_itemID, _curBuyItemCount);

        }
    }

    /// <summary>
    /// Reads gems from the root JObject of the playerinfo store into _curPlayerHaveGems.
    /// </summary>
    private void getPlayerHaveGems()
    {
        DataStore playerInfoDs = Facade.Instance.dataStoreManager.GetDataStore("playerinfo");
        JObject playerInfo = playerInfoDs.GetValue(string.Empty) as JObject;
        _curPlayerHaveGems = playerInfo.Value<int>("gems");
    }
}
