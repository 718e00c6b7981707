/*
 * Shows a confirm dialog for using, or buying and using, an item. OnEnter takes a
 * UseItemConfirmingData, looks up the item's ItemData and fills in name, description, count and
 * either a use label or a buy price. Confirming checks the shortfall against the player's gems and
 * either goes to payment or starts a use request. A server reply ("itemUse" or "useInventory")
 * pops the dialog and reports success through DoCallBack, while closing reports failure with the
 * close flag set.
 */
using FC.UI;
using FC.State;
using FC.Net;
using FC.DS;
using UnityEngine;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RENNOTO;


class GameStateUserItemPrompt : GameState
{
    public const string StateName = "UserItemPrompt";

    /// <summary>
    /// Set in OnEnter and cleared by DoCallBack after the primary callback runs; later calls see
    /// null.
    /// </summary>
    UseItemConfirmingData confirmingData = null;

    ItemData itemData = null;


    public override string id
    {
        get { return StateName; }
    }
    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }
    public override void Initialize()
    {

    }
    public override void Dispose()
    {
        base.Dispose();
    }

    #region 网络事件

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            // Every "itemUse" reply closes the dialog and reports success, whichever state is on
            // top.
            case "itemUse": // 使用活动道具
                {
                    JObject retdata = data as JObject;
                    PopState();
                    DoCallBack(true);
                }
                return true;
            case "useInventory": // 使用自己道具
                {
                    JObject retdata = data as JObject;
                    // "useInventory" is handled only while this dialog is on top; otherwise it
                    // returns false and leaves the event to others.
                    if(FC.Facade.Instance.stateManager.GetTopStateName() == GameStateUserItemPrompt.StateName)
                    {
                        PopState();
                        DoCallBack(true);
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    #endregion
    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(StateName);

        confirmingData = data as UseItemConfirmingData;
        // ItemData comes from the item ID, so the owned count and prices come from the item list,
        // not from the caller's data.
        itemData = ItemUtil.GetItemData(confirmingData.itemID);

        SetConfirmingData(screen);
        UINode closeBtn = screen.GetUINode("Close");
        UIEventListener lnr = UIEventListener.Get(closeBtn.gameObject);
        lnr.onClick = OnClose;
        UINode buyOrUseBtn = screen.GetUINode("BuyOrUseBtn");
        lnr = UIEventListener.Get(buyOrUseBtn.gameObject);
        lnr.onClick = OnBuyOrUseItem;
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        ClearScreensCreated();
    }

    void SetConfirmingData(UIScreen screen)
    {
        // Without item or confirm data, the screen keeps its prefab defaults.
        if (itemData == null || confirmingData == null)
        {
            return;
        }

        if (screen)
        {
            UILabel itemName = screen.GetUINode("ItemName") as UILabel;

            string itemNameData = StringUtil.GetString("item.name." + confirmingData.itemID);

            itemName.SetData(itemNameData);
            UILabel itemDesc = screen.GetUINode("ItemDesc") as UILabel;

            string itemDescdata = StringUtil.GetString("item.desc." + confirmingData.itemID);

            itemDesc.SetData(itemDescdata);

            UILabel useNum = screen.GetUINode("useNum") as UILabel;
            useNum.SetData("x" + confirmingData.costNum);

            UILabel buyWordLabel = screen.GetUINode("BuyButtonText") as UILabel;
            UILabel itemPriceLabel = screen.GetUINode("ItemPrice") as UILabel;
            UILabel purchaseSucessLabel = screen.GetUINode("BuyStr") as UILabel;
            UINode tmpNode = screen.GetUINode("ItemCostPanel");
            // Owning at least the cost shows the plain "use" text and hides the buy label and
            // price panel; otherwise the buy text and price show.
            if (itemData.itemCount >= confirmingData.costNum)
            {
                string str = StringUtil.GetString("confirmDialog.use");
                purchaseSucessLabel.SetData(str);

                buyWordLabel.gameObject.SetActive(false);
                tmpNode.gameObject.SetActive(false);
            }
            else
            {

                if (confirmingData.bItemCanUse)
                {
                    string str = StringUtil.GetString("confirmDialog.buyAnduse");
                    buyWordLabel.SetData(str);
                }
                else
                {
                    string str = StringUtil.GetString("confirmDialog.buy");
                    buyWordLabel.SetData(str);
                }
                // The shown price is the normal price times the full cost, e.g. price 50 and cost
                // 3 shows 150, even when some items are already owned.
                itemPriceLabel.SetData(itemData.GetPriceNormal() * confirmingData.costNum);

                tmpNode.gameObject.SetActive(true);
                purchaseSucessLabel.gameObject.SetActive(false);
            }
            UIReference itemTex = screen.GetUINode("ItemTex") as UIReference;
            CommonItemDataLink.SetItemID(itemTex.refObject, itemData.itemID,false,confirmingData.costNum);
        }
    }

    void OnClose(GameObject obj)
    {
        PopState();
        DoCallBack(false,true);
    }

    void OnBuyOrUseItem(GameObject obj)
    {
        if (itemData.itemCount < confirmingData.costNum)
        {
            // Only the missing items are charged, at the sale price, e.g. cost 3, owned 1, price
            // 50 needs 100 gems.
            int tmpRemain = confirmingData.costNum - itemData.itemCount;
            int needGems = tmpRemain * itemData.GetPriceSale();

            DataStore dsInfo = GetDataStore("playerinfo");
            JObject jd = dsInfo.GetValue(string.Empty) as JObject;
            int mygems = jd.Value<int>("gems");
            // Gems are read from the "playerinfo" store; too few closes the dialog with failure
            // and opens payment.
            if (mygems < needGems)
            {
                PopState();
                DoCallBack(false);
                Module.Goto("payment");
                SoundHelper.PlaySFX("UI/BuyGem");

                return;
            }
        }

        if (confirmingData.bItemCanUse)
        {
            // A positive battleId uses the inventory path; otherwise the guild battle ID and wave
            // are passed through UseItem.
            if (confirmingData.battleId > 0)
            {
                // The dialog stays open until the server reply reaches OnNetEvent, which pops it
                // and reports success.
                ItemUtil.UseItemInventory(confirmingData.itemID, null, confirmingData.battleId);
            }
            else
            {
                //公会战使用回合解锁道具需要把数据传过来 目前只在 回合解锁道具中使用 guildid，wave
                ItemUtil.UseItem(confirmingData.itemID, null, confirmingData.battleId, confirmingData.guildBattleId, confirmingData.guildWave);
            }
        }
        else
        {
            //同意购买不出战方式的道具
            PopState();
            DoCallBack(true);
        }
    }

    void DoCallBack(bool success, bool clickClose = false)
    {
        // The primary callback runs only while itemData is set, and it clears both fields, so
        // confirmCallBack below runs only when no callBack was given.
        if (itemData != null && confirmingData.callBack != null)
        {
            confirmingData.callBack(success);

            itemData = null;
            confirmingData = null;
        }

        //公共拓展回调
        if (itemData != null && confirmingData.confirmCallBack != null)
        {
            confirmingData.confirmCallBack(success, clickClose);
        }
    }

}
