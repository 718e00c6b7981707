using System.Collections.Generic;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Upgrade screen where cards are sold for gold: cards that are in no party are dropped on the
/// sell panel (up to eight), which shows the gold they bring (their evolve level's sell price);
/// after the player confirms, the server sells them ("sellCard") and its "cardSell" reply (with
/// the card and player stores refreshed) says how much gold came in and empties the panel. The
/// twin of GameStateEnhanceCard.
/// </summary>
public class GameStateSellCard : GameStateUpgradeBaseState
{
    public const string StateName = "sellCard";

    public const string DataStore_SellCards = "DataStoreSellCards";

    /// <summary>Cards on the sell panel at most, one per slot.</summary>
    protected const int maxCount = 8;

    private DataList<DeckItemVO> sellCards = new DataList<DeckItemVO>();

    private UISpriteSliced sellButton;

    private UILabel goldLabel;

    private bool selling;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    /// <summary>
    /// The card list's store is the one the base publishes sacrificeCards to.
    /// </summary>
    protected override void RegisterDataStore()
    {
        base.RegisterDataStore();
        CreateDataStoreClass<DataList<DeckItemVO>>(DataStore_SacrificeCards);
        CreateDataStoreClass<DataList<DeckItemVO>>(DataStore_SellCards);
    }

    protected override void UnRegisterDataStore()
    {
        base.UnRegisterDataStore();
        DeleteDataStore(DataStore_SacrificeCards);
        DeleteDataStore(DataStore_SellCards);
    }

    /// <summary>
    /// Empties the sell panel and lists every card that is in no party.
    /// </summary>
    protected override void InitDataStore()
    {
        base.InitDataStore();
        allData = PartyUtil.allCardsDictionary;
        sellCards.Clear();
        sacrificeCards.list = GetCards();
        ApplySort();
        UpdateSellCards();
    }

    protected override void OnEnter(object data)
    {
        base.OnEnter(data);
        selling = false;
        // Stores must exist and be filled before the links bind to them.
        RegisterDataStore();
        InitDataStore();
        UIScreen screen = CreateScreen(StateName);

        LinkCardList(screen, OnDropListCard);
        LinkPanelCards(UICustomListLink.Link<UIDataLinkPortrait>(screen.GetUINode("SellCard_SelectedCardList"), DataStore_SellCards, "list"), OnDropSellCard);

        (screen.GetUINode("SellCard_Tip") as UILabel).SetData(StringUtil.GetString("upgrade.sell.tip"));
        UIGrid slots = screen.GetUINode("cardBgGrid") as UIGrid;
        if (slots != null)
        {
            slots.count = maxCount;
        }
        goldLabel = screen.GetUINode("SellCard_Gold") as UILabel;
        sellButton = screen.GetUINode("SellCard_Sell") as UISpriteSliced;
        UIEventListener.Get(sellButton.gameObject).onClick = Sell;
        InitScreen(screen);
        UpdateSellCards();
        PushScreen(screen, 10);
    }

    protected override void OnShow()
    {
        ShowSideMenu("evolve", "sidebar.upgrade.evolve", PushEvolve);
        base.OnShow();
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        ClearScreens();
        sellButton = null;
        goldLabel = null;
        selling = false;
        base.OnLeave();
    }

    /// <summary>
    /// The "cardSell" reply: the cards are gone from the card store, so the lists are built
    /// again, and the gold that came in is shown.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "cardSell" || !selling)
        {
            return false;
        }
        selling = false;
        InitDataStore();
        SoundHelper.PlaySFX("SFX/Piece/Sell");
        int gold = data != null && data.Type == JTokenType.Object ? Util.ParseInt(data["gold"], 0) : 0;
        GameState.PushState("confirmDialoge", new ConfirmDialogeData(StringUtil.GetString("sell.success", gold), string.Empty, ConfirmDialogeData.ButtonFlag.OK));
        return true;
    }

    /// <summary>A card of the list dropped on the sell panel goes onto it while a slot is free.</summary>
    private void OnDropListCard(GameObject obj)
    {
        DeckItemVO vo = DroppedCard(obj, true);
        if (vo == null)
        {
            return;
        }
        if (sellCards.list.Count >= maxCount)
        {
            ShowError("deck.editTip.full");
            return;
        }
        SoundHelper.PlaySFX("UI/Piece/Place");
        if (GetDeckItemVO(sellCards, vo.gid) == null)
        {
            sellCards.Add(vo);
        }
        DeckItemVO listed = GetDeckItemVO(sacrificeCards, vo.gid);
        if (listed != null)
        {
            sacrificeCards.Delete(listed);
        }
        ApplySort();
        UpdateSellCards();
    }

    /// <summary>A card of the sell panel dragged off it goes back to the list.</summary>
    private void OnDropSellCard(GameObject obj)
    {
        DeckItemVO vo = DroppedCard(obj, false);
        if (vo == null)
        {
            return;
        }
        SoundHelper.PlaySFX("UI/Piece/Place");
        DeckItemVO selected = GetDeckItemVO(sellCards, vo.gid);
        if (selected != null)
        {
            sellCards.Delete(selected);
        }
        if (GetDeckItemVO(sacrificeCards, vo.gid) == null)
        {
            sacrificeCards.Add(vo);
        }
        ApplySort();
        UpdateSellCards();
    }

    /// <summary>Publishes the sell panel, its gold and the button's state.</summary>
    private void UpdateSellCards()
    {
        GameState.GetDataStore(DataStore_SellCards).SetValue(string.Empty, sellCards);
        if (goldLabel != null)
        {
            goldLabel.SetData(sellCards.list.Count > 0 ? SellGold().ToString() : string.Empty);
        }
        SetButtonEnable(sellButton, sellCards.list.Count > 0);
    }

    /// <summary>The gold the cards on the panel bring: each card's sell price, by its evolve level.</summary>
    private int SellGold()
    {
        int gold = 0;
        foreach (DeckItemVO vo in sellCards.list)
        {
            JToken evolveLevel = GDSUtil.GetEvolveVO(vo.evolveLevel);
            if (evolveLevel != null)
            {
                gold += (int)JSON.ParseObject<GDS_CardEvloveLevelVO>(evolveLevel.ToString()).sellPrice;
            }
        }
        return gold;
    }

    /// <summary>Every card that is in no party.</summary>
    private List<DeckItemVO> GetCards()
    {
        List<DeckItemVO> list = new List<DeckItemVO>();
        foreach (KeyValuePair<int, DeckItemVO> card in allData)
        {
            if (!PartyUtil.InAnyDeck(card.Key))
            {
                list.Add(card.Value);
            }
        }
        return list;
    }

    /// <summary>Asks the player first; the sale goes to the server on OK.</summary>
    private void Sell(GameObject obj)
    {
        if (sellCards.list.Count == 0 || selling)
        {
            return;
        }
        string text = StringUtil.GetString("sell.confirm", sellCards.list.Count, SellGold());
        GameState.PushState("confirmDialoge", new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.Both, OnConfirmSell));
    }

    private void OnConfirmSell(bool ok)
    {
        if (!ok || sellCards.list.Count == 0)
        {
            return;
        }
        List<string> gids = new List<string>();
        foreach (DeckItemVO vo in sellCards.list)
        {
            gids.Add(vo.gid.ToString());
        }
        Request request = GameState.GetRequest("sellCard");
        request.AddData("cards", string.Join(",", gids.ToArray()));
        selling = true;
        GameState.SendRequest(request);
    }
}
