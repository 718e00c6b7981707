/*
 * Drives the upgrade screens of the logged-in default player. It enhances a base card by feeding
 * cards to it, undoes a feed, stops feeding at the base card's max level, evolves a card with its
 * copy, and sells. Cards move by dragging list items onto ID_MainCardPanel. Each test checks the
 * preview labels before the action, then the request sent and the result screen.
 */
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Enhance, evolve and sell (sidebar "upgrade", and its side menu), and their card checks.
/// </summary>
[Collection("Engine")]
public class UpgradeTests
{
    private static GameRun OpenUpgrade()
    {
        GameRun game = new GameRun();
        game.LogIn();
        // The sidebar's upgrade entry lands on enhanceCard.
        game.Click("Menu_List[3]", "enhanceCard");
        return game;
    }

    [Fact]
    public void EnhanceFeedsACardToTheBaseCardAndShowsTheResultAfterTheAnimation()
    {
        using (GameRun game = OpenUpgrade())
        {
            // gid 1 (card 1001, level 3) first; then the list holds the cards in no party, gid 8 first.
            game.Drag("CardList[0]", "ID_MainCardPanel");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            Assert.Equal("card.name.1004", game.Text("EnhanceCard_SelectedCardList[0]/cardName"));
            // The gold cost previewed for feeding this one card.
            Assert.Equal("450", game.Text("EnhanceCard_Gold"));

            game.Click("EnhanceCard_Enhance", "enhanceAnimation");
            game.RunUntil(() => game.Top == "enhanceResult");
            // The request carries the fed card's gid, 8.
            Assert.Equal("8", game.Sent("enhanceCard")["enhancer"]);
            // A colour-coded level: the old level 3 in white and the gain, +1, in green.
            Assert.Equal("[FFFFFF]3[-][00FF00]+1", game.Text("EnhanceResult_Lv"));
            Assert.Equal("4", game.Text("EnhanceResult_Card/cardLevel"));
        }
    }

    [Fact]
    public void ACardDraggedBackOutOfTheFeedLeavesTheBaseCardAsItWas()
    {
        using (GameRun game = OpenUpgrade())
        {
            game.Drag("CardList[0]", "ID_MainCardPanel");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            // The base card's preview already shows the level the feed would give.
            Assert.Equal("4", game.Text("EnhanceCard_BaseCard/cardLevel"));

            // Dragging the fed card back onto the list clears the feed slot and returns the
            // preview to level 3.
            game.Drag("EnhanceCard_SelectedCardList[0]", "CardList[0]");
            Assert.Null(game.Text("EnhanceCard_SelectedCardList[0]/cardName"));
            Assert.Equal("3", game.Text("EnhanceCard_BaseCard/cardLevel"));
        }
    }

    [Fact]
    public void NoMoreCardIsFedOnceTheBaseCardWouldReachItsMaxLevel()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // gid 1 at level 4 with 240 of the 250 exp it needs: gid 8 (115 exp) takes it to 5, its max.
            JArray cards = FC.Facade.Instance.dataStoreManager.GetDataStore("card").GetValue(string.Empty) as JArray;
            // Edited in the store before the screen opens, so the enhance screen reads the raised
            // level and exp.
            cards[0]["level"] = 4;
            cards[0]["exp"] = 240;
            game.Click("Menu_List[3]", "enhanceCard");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            Assert.Equal("5", game.Text("EnhanceCard_BaseCard/cardLevel"));

            // A third card would go past level 5, so a dialog refuses it and the second feed slot
            // stays empty.
            game.Drag("CardList[0]", "ID_MainCardPanel");
            game.RunUntil(() => game.Top == "confirmDialoge");
            Assert.Equal("enhance.level.max", game.Text("ConfirmDialoge_Desc"));
            Assert.Null(game.Text("EnhanceCard_SelectedCardList[1]/cardName"));
        }
    }

    [Fact]
    public void EvolveTakesACardAndItsCopyAndShowsTheEvolvedCardAfterTheAnimation()
    {
        using (GameRun game = OpenUpgrade())
        {
            // Side menu entry 1 switches to evolveCard.
            game.Click("Menu_List[1]", "evolveCard");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            // The first drag sets the card to evolve and the second its copy; the preview then
            // shows the evolved card and its 1400 gold cost.
            game.Drag("CardList[0]", "ID_MainCardPanel");
            Assert.Equal("card.name.1013", game.Text("EvolveCard_New/cardName"));
            Assert.Equal("1400", game.Text("EvolveCard_Gold"));

            game.Click("EvolveCard_Evolve", "evolveAnimation");
            game.RunUntil(() => game.Top == "evolveResult");
            Assert.Equal("4", game.Sent("evolveCard")["mother"]);
            Assert.Equal("card.name.1013", game.Text("ID_Name"));
            Assert.Equal("2/2", game.Text("evolveLevel"));
        }
    }

    [Fact]
    public void TheCopyGivenUpForAnEvolveMustBeInNoParty()
    {
        using (GameRun game = OpenUpgrade())
        {
            game.Click("Menu_List[1]", "evolveCard");
            // gid 4 evolving: its one copy, gid 3, is in squad 2, so none is offered.
            game.Drag("CardList[1]", "ID_MainCardPanel");
            Assert.Equal("card.name.1003", game.Text("EvolveCard_Father/cardName"));
            // A null name at CardList[0] means the list shows no card to give up.
            Assert.Null(game.Text("CardList[0]/cardName"));
            // Click reports false for the evolve button while no copy is chosen.
            Assert.False(FC.UI.UITouch.Click(FC.UI.UITouch.FindTopmost("EvolveCard_Evolve")));
        }
    }

    [Fact]
    public void SellSellsTheCardsOnThePanelAfterTheConfirm()
    {
        using (GameRun game = OpenUpgrade())
        {
            game.Click("Menu_List[2]", "sellCard");
            game.Drag("CardList[0]", "ID_MainCardPanel");
            // One card on the panel previews 100 gold.
            Assert.Equal("100", game.Text("SellCard_Gold"));
            game.Click("SellCard_Sell", "confirmDialoge");
            Assert.Equal("Sell 1 card(s) for 100 gold?", game.Text("ConfirmDialoge_Desc"));
            game.Click("ButtonOK");
            // Waits for the dialog text to change to the after-sale message.
            game.RunUntil(() => game.Text("ConfirmDialoge_Desc") == "Sold for 200 gold.");
            // The sold card is sent by its gid, 4.
            Assert.Equal("4", game.Sent("sellCard")["cards"]);
        }
    }
}
