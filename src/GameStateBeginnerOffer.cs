using FC;
using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The beginner offer popup: the pack the server offers new players (store "globalinfo",
/// beginoffer: AP, BP, tickets, a card, gems) and the time left to buy it. It draws over the
/// screen below, like GameStateOfferTool; buying goes to the payment screen. It closes by itself
/// when the offer runs out.
/// </summary>
public class GameStateBeginnerOffer : GameState
{
    public const string StateName = "BeginnerOffer";

    /// <summary>The next entry was asked for by the player.</summary>
    private bool freely;

    /// <summary>The offer has been shown in this run.</summary>
    private static bool shown;

    private UILabel hourLabel;
    private UILabel minuteLabel;
    private UILabel secondLabel;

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
    }

    /// <summary>
    /// Lets the next entry show the offer even when it has been shown before (the player opened
    /// it from a link).
    /// </summary>
    public void ShowBeginnerOfferFreely()
    {
        freely = true;
    }

    /// <summary>
    /// Without an offer, or when the offer was shown already and the player did not ask for it,
    /// the state leaves at once.
    /// </summary>
    protected override void OnEnter(object data)
    {
        bool asked = freely;
        freely = false;
        if (!GlobalInfoUtil.haveBeginOffer || (shown && !asked))
        {
            PopState();
            return;
        }
        shown = true;

        UIScreen screen = CreateScreen(StateName);
        UIEventListener.Get(screen.GetUINode("CloseBtn").gameObject).onClick = OnClickClose;
        UIEventListener.Get(screen.GetUINode("BuyBtn").gameObject).onClick = OnClickBuy;

        screen.GetUINode("APValue").SetData(GlobalInfoUtil.beginnerOfferAP);
        screen.GetUINode("BPValue").SetData(GlobalInfoUtil.beginnerOfferBP);
        screen.GetUINode("TicketValue").SetData(GlobalInfoUtil.beginnerOfferTicket);
        screen.GetUINode("CardValue").SetData(StringUtil.GetString("card.name." + GlobalInfoUtil.beginnerOfferCardID) + " X " + GlobalInfoUtil.beginnerOfferCardCount);
        screen.GetUINode("GemsValue").SetData(GlobalInfoUtil.beginnerOfferGems);

        CommonItemListDataLink rewards = CommonItemListDataLink.Link(screen.GetUINode("rewards"), "globalinfo", "beginoffer.reward", true);
        rewards.ItemClickFunction = ShowCardDetail;

        hourLabel = screen.GetUINode("HourValue") as UILabel;
        minuteLabel = screen.GetUINode("MinuteValue") as UILabel;
        secondLabel = screen.GetUINode("SecondValue") as UILabel;
        SetDownCounting();

        UIScreen mask = CreateScreen("ScreenMask");
        PushScreen(mask, 18);
        PushScreen(screen, 18);
        SendCommonBILog("beginnerOfferOpen", null);
    }

    protected override void OnLeave()
    {
        hourLabel = null;
        minuteLabel = null;
        secondLabel = null;
    }

    /// <summary>
    /// Counts down while shown; the popup closes when the offer ends and it is on top.
    /// </summary>
    public override void OnUpdate()
    {
        if (!isShow || hourLabel == null)
        {
            return;
        }
        if (!SetDownCounting() && isMyInTop())
        {
            PopState();
        }
    }

    /// <summary>
    /// Shows the time left as hours, minutes and seconds; false when none is left.
    /// </summary>
    private bool SetDownCounting()
    {
        int timeLeft = GlobalInfoUtil.endTime - FC.Time.Now;
        if (timeLeft <= 0)
        {
            return false;
        }
        string[] parts = GlobalInfoUtil.ts2HSMWithUnit(timeLeft, ",").Split(',');
        if (parts.Length >= 3)
        {
            hourLabel.SetData(parts[0]);
            minuteLabel.SetData(parts[1]);
            secondLabel.SetData(parts[2]);
        }
        return true;
    }

    private void OnClickClose(GameObject obj)
    {
        PopState();
    }

    private void OnClickBuy(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/BuyGem");
        Module.Goto(Module.payment, null);
    }

    private void ShowCardDetail(int index, DeckItemVO vo)
    {
        if (vo != null)
        {
            CardProfileData dataParam = new CardProfileData();
            dataParam.item = vo;
            PushState("CardProfile", dataParam);
        }
    }
}
