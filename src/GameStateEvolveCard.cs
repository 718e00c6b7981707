using System.Collections.Generic;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Upgrade screen where two of the same card are evolved into the next one: the first card
/// dropped on the evolve panel is the one that evolves (father), the second, a copy of it that is
/// in no party, is given up for it (mother). The panel shows both, the card they become and the
/// gold it costs; the server does the evolve ("evolveCard") and its "cardEvolve" reply opens the
/// evolve animation. The twin of GameStateEnhanceCard.
/// </summary>
public class GameStateEvolveCard : GameStateUpgradeBaseState
{
    public const string StateName = "evolveCard";

    /// <summary>The evolve panel: father, mother and the card they become.</summary>
    public const string DataStore_EvolveCards = "DataStoreEvolveCards";

    private GameStateEvolveResult.EvolveResultData evolveCards = new GameStateEvolveResult.EvolveResultData();

    private int evolveGold;

    private UISpriteSliced evolveButton;

    private UILabel goldLabel;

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
        CreateDataStoreClass<GameStateEvolveResult.EvolveResultData>(DataStore_EvolveCards);
    }

    protected override void UnRegisterDataStore()
    {
        base.UnRegisterDataStore();
        DeleteDataStore(DataStore_SacrificeCards);
        DeleteDataStore(DataStore_EvolveCards);
    }

    /// <summary>
    /// Empties the evolve panel and lists every card that can evolve.
    /// </summary>
    protected override void InitDataStore()
    {
        base.InitDataStore();
        allData = PartyUtil.allCardsDictionary;
        evolveCards = new GameStateEvolveResult.EvolveResultData();
        UpdateEvolveCards();
        sacrificeCards.list = GetCards();
        ApplySort();
    }

    protected override void OnEnter(object data)
    {
        base.OnEnter(data);
        // Stores must exist and be filled before the links bind to them.
        RegisterDataStore();
        InitDataStore();
        UIScreen screen = CreateScreen(StateName);

        LinkCardList(screen, OnDropListCard);
        LinkPanelCards(UIDataLinkPortrait.Link(screen.GetUINode("EvolveCard_Father"), DataStore_EvolveCards, "fatherCard"), OnDropPanelCard);
        LinkPanelCards(UIDataLinkPortrait.Link(screen.GetUINode("EvolveCard_Mother"), DataStore_EvolveCards, "motherCard"), OnDropPanelCard);
        UIDataLinkPortrait newCard = UIDataLinkPortrait.Link(screen.GetUINode("EvolveCard_New"), DataStore_EvolveCards, "newCard");
        newCard.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);

        (screen.GetUINode("EvolveCard_Tip") as UILabel).SetData(StringUtil.GetString("upgrade.evolve.tip"));
        goldLabel = screen.GetUINode("EvolveCard_Gold") as UILabel;
        goldLabel.SetData(string.Empty);
        evolveButton = screen.GetUINode("EvolveCard_Evolve") as UISpriteSliced;
        UIEventListener.Get(evolveButton.gameObject).onClick = Evolve;
        InitScreen(screen);
        // Starts disabled because the panel is empty.
        SetButtonEnable(evolveButton, false);
        PushScreen(screen, 10);
    }

    protected override void OnShow()
    {
        ShowSideMenu("sell", "sidebar.upgrade.sell", PushSell);
        base.OnShow();
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        ClearScreens();
        evolveButton = null;
        goldLabel = null;
        base.OnLeave();
    }

    /// <summary>
    /// The "cardEvolve" reply: the cards evolved and the new card go to the evolve animation. It
    /// is taken whatever it holds, so no other state gets it.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "cardEvolve")
        {
            return false;
        }
        JObject json = data as JObject;
        if (json == null || json["newCard"] == null)
        {
            return true;
        }
        GameStateEvolveResult.EvolveResultData result = new GameStateEvolveResult.EvolveResultData(
            ParseCard(json["fatherCard"]), ParseCard(json["motherCard"]), ParseCard(json["newCard"]));
        GameState.GotoState("evolveAnimation", result, false);
        return true;
    }

    private static DeckItemVO ParseCard(JToken token)
    {
        return token != null && token.Type == JTokenType.Object ? JSON.ParseObject<DeckItemVO>(token.ToString()) : null;
    }

    /// <summary>
    /// A card of the list dropped on the panel becomes the father when there is none, else the
    /// mother; a card that does not fit says why.
    /// </summary>
    private void OnDropListCard(GameObject obj)
    {
        DeckItemVO vo = DroppedCard(obj, true);
        if (vo == null)
        {
            return;
        }
        string error = evolveCards.fatherCard == null ? SetFather(vo) : SetMother(vo);
        if (error != null)
        {
            ShowError(error);
            return;
        }
        SoundHelper.PlaySFX("UI/Piece/Place");
    }

    /// <summary>
    /// A panel card dragged off the panel goes back to the list; without the father the mother
    /// goes too.
    /// </summary>
    private void OnDropPanelCard(GameObject obj)
    {
        DeckItemVO vo = DroppedCard(obj, false);
        if (vo == null)
        {
            return;
        }
        SoundHelper.PlaySFX("UI/Piece/Place");
        if (evolveCards.fatherCard != null && vo.gid == evolveCards.fatherCard.gid)
        {
            InitDataStore();
            return;
        }
        evolveCards.motherCard = null;
        ListCards();
    }

    /// <summary>The card that evolves: one that has a next evolve. The list then holds its copies.</summary>
    private string SetFather(DeckItemVO vo)
    {
        if (!vo.canEvolve || GDSUtil.gds_GetNextEvolveCard(vo.id) == null)
        {
            return "evolve.card.max";
        }
        evolveCards.fatherCard = vo;
        ListCards();
        return null;
    }

    /// <summary>The card given up: a copy of the father that is in no party.</summary>
    private string SetMother(DeckItemVO vo)
    {
        if (vo.gid == evolveCards.fatherCard.gid || vo.id != evolveCards.fatherCard.id)
        {
            return "evolve.card.notsame";
        }
        if (PartyUtil.InAnyDeck(vo.gid))
        {
            return "evolve.card.indeck";
        }
        evolveCards.motherCard = vo;
        ListCards();
        return null;
    }

    /// <summary>
    /// Publishes the panel: with both cards the card they become (the next evolve of the father)
    /// and the cost, and the button is enabled.
    /// </summary>
    private void UpdateEvolveCards()
    {
        evolveCards.newCard = null;
        evolveGold = 0;
        if (evolveCards.fatherCard != null && evolveCards.motherCard != null)
        {
            evolveCards.newCard = GDSUtil.GetCard(GDSUtil.gds_GetNextEvolveCard(evolveCards.fatherCard.id).ID);
            evolveGold = GDSUtil.CalcEvolveCost(evolveCards.fatherCard, evolveCards.motherCard);
        }
        GameState.GetDataStore(DataStore_EvolveCards).SetValue(string.Empty, evolveCards);
        bool ready = evolveCards.newCard != null;
        if (goldLabel != null)
        {
            goldLabel.SetData(ready ? evolveGold.ToString() : string.Empty);
        }
        SetButtonEnable(evolveButton, ready);
    }

    /// <summary>
    /// Without a father every card that can evolve; with one, its copies that are in no party.
    /// </summary>
    private List<DeckItemVO> GetCards()
    {
        List<DeckItemVO> list = new List<DeckItemVO>();
        DeckItemVO father = evolveCards.fatherCard;
        DeckItemVO mother = evolveCards.motherCard;
        foreach (KeyValuePair<int, DeckItemVO> card in allData)
        {
            DeckItemVO vo = card.Value;
            if (father == null)
            {
                if (vo.canEvolve)
                {
                    list.Add(vo);
                }
            }
            else if (vo.gid != father.gid && (mother == null || vo.gid != mother.gid) && vo.id == father.id && !PartyUtil.InAnyDeck(vo.gid))
            {
                list.Add(vo);
            }
        }
        return list;
    }

    /// <summary>Lists the cards that fit the panel as it is now, sorted, and publishes the panel.</summary>
    private void ListCards()
    {
        sacrificeCards.list = GetCards();
        ApplySort();
        UpdateEvolveCards();
    }

    /// <summary>
    /// Sends the evolve when the player has the gold for it; otherwise says so.
    /// </summary>
    private void Evolve(GameObject obj)
    {
        if (evolveCards.fatherCard == null || evolveCards.motherCard == null)
        {
            return;
        }
        if (PlayerInfoUtil.gold < evolveGold)
        {
            ShowError("evolve.gold.lack");
            return;
        }
        SoundHelper.PlaySFX("UI/Evolve/Button");
        Request request = GameState.GetRequest("evolveCard");
        request.AddData("father", evolveCards.fatherCard.gid);
        request.AddData("mother", evolveCards.motherCard.gid);
        GameState.SendRequest(request);
    }
}
