using FC;
using FC.DS;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using PrivetorLab.KPay;
using UnityEngine;

/// <summary>
/// The gem shop of real-money packages. Module.Goto("payment") sends "payouts"; the reply (the
/// packages on sale) opens this state over the current screen, with the package that a
/// "payment_N" link chose (Select) in view. Buying goes through the store's purchase flow (KPay);
/// a purchase that ends unpaid tells the player so, a paid one is logged to SODA.
/// </summary>
public class PaymentState : GameState
{
    public const string StateName = "payment";

    public const string DataStore_Payment = "DataStore_Payment";

    /// <summary>
    /// The package id a "payment_N" link asked for; 0 shows the list from its start.
    /// </summary>
    public static int Select = 0;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_Payment);
    }

    /// <summary>
    /// The "payouts" reply fills the store and opens the state, unless it is open already.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "payouts")
        {
            return false;
        }
        GetDataStore(DataStore_Payment).SetValue(string.Empty, data);
        if (!isShow)
        {
            PushState(StateName, null);
        }
        return true;
    }

    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(StateName);
        UIEventListener.Get(screen.GetUINode("CloseBtn").gameObject).onClick = OnClickClose;

        UIScrollList list = screen.GetUINode("PackageList") as UIScrollList;
        UICustomListLink link = UICustomListLink.Link<PaymentItemDataLink>(list, DataStore_Payment, "packages");
        link.actions.On<JObject>(PaymentItemDataLink.Event_Buy, Buy);

        if (Select != 0)
        {
            JArray packages = GetDataStore(DataStore_Payment).GetValue("packages") as JArray;
            if (packages != null)
            {
                for (int i = 0; i < packages.Count; i++)
                {
                    if (Util.ParseInt(packages[i]["id"], 0) == Select)
                    {
                        list.focus = i;
                        break;
                    }
                }
            }
        }

        UIScreen mask = CreateScreen("ScreenMask");
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        Select = 0;
    }

    private void OnClickClose(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        PopState();
    }

    private void Buy(JObject package)
    {
        if (package == null)
        {
            return;
        }
        SoundHelper.PlaySFX("UI/BuyGem");
        KPayMgr.getInstance().Purchase(package.Value<string>("productId"), OnPaid, OnUnpaid);
    }

    private void OnPaid(KPayTransaction transaction)
    {
        SODAImpl.Instance.PurchaseVerified(transaction);
        if (isMyInTop())
        {
            PopState();
        }
    }

    private void OnUnpaid(string reason)
    {
        FC.Debug.Log("payment not completed: {0}", reason);
        string text = StringUtil.GetString("payment.failed");
        ConfirmDialogeData dialog = new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
        PushState("confirmDialoge", dialog);
    }
}

/// <summary>
/// One package of the payment list: its gems and price, a mark on the package a link chose, and
/// a buy button that reports the package (Event_Buy) to the list's listeners.
/// </summary>
public class PaymentItemDataLink : JObjectItemDataLink
{
    public const string Event_Buy = "Event_Buy";

    protected override string ClickEvent
    {
        get { return Event_Buy; }
    }

    /// <summary>The buy button is tapped.</summary>
    protected override UINode ShowItem(UINode node, JObject package)
    {
        node.GetUINode("ItemName").SetData(StringUtil.GetString("payment.gems", package.Value<int>("gems")));
        node.GetUINode("ItemPrice").SetData(package.Value<string>("price"));
        node.GetUINode("Selected").gameObject.SetActive(Util.ParseInt(package["id"], 0) == PaymentState.Select);
        return node.GetUINode("BuyBtn");
    }
}
