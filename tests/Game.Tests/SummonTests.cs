/*
 * Runs the summon screen against canned players: a single summon that ends on the card's profile,
 * a ten-summon that passes through a rating prompt and the rewards, and summons the player cannot
 * afford. OpenSummon locates the players folder, logs in and waits for the offer grid. CanPay
 * checks how many times a given cost can be paid from the logged-in player's holdings.
 */
using System;
using System.IO;
using System.Linq;
using FC.UI;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Summoning (sidebar "summon"): once, ten times (the offers of the player in
/// stubs/GameServer/players/tenSummon), summons the player cannot pay for; and the cost checks.
/// </summary>
[Collection("Engine")]
public class SummonTests
{
    private static GameRun OpenSummon(string player)
    {
        string dir = AppContext.BaseDirectory;
        // Walks up from the test output folder until a parent holds stubs/GameServer/players.
        while (!Directory.Exists(Path.Combine(dir, "stubs", "GameServer", "players")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        // A null player starts the default player, with no arguments.
        GameRun game = new GameRun(player == null ? new string[0] : new[] { Path.Combine(dir, "stubs", "GameServer", "players", player) });
        game.LogIn();
        game.Click("Menu_List[0]");
        // The first offer's cost label appearing marks the grid as filled.
        game.RunUntil(() => game.Text("SummonItemGrid[0]/ID_Cost") != null);
        return game;
    }

    [Fact]
    public void ASingleSummonShowsTheCardsProfileWhichClosesToTheOffers()
    {
        using (GameRun game = OpenSummon(null))
        {
            game.Click("SummonItemGrid[0]/Do_Summon", "summonAnimation");
            game.RunUntil(() => game.Top == "CardProfile");
            Assert.Equal("1", game.Sent("doGacha")["gachaId"]);
            Assert.Equal("card.name.1002", game.Text("ID_Name"));
            game.Click("ID_Close", "summon");
            // The default player holds three stones, as CanPay shows below; one summon leaves 2.
            Assert.Equal("2", game.Text("ID_SummonStone"));
        }
    }

    [Fact]
    public void TenSummonsListTheCardsAskForARatingForAFiveStarAndGiveTheRewardsOnTheWayBack()
    {
        using (GameRun game = OpenSummon("tenSummon"))
        {
            game.Click("SummonItemGrid[0]/Do_Summon");
            game.RunUntil(() => game.Top == "AppIRater" && game.Text("ID_Name") != string.Empty);
            Assert.Equal("card.name.1001", game.Text("ID_Name"));
            // The description lists a CardFigure numbered 9 among the shown cards.
            Assert.Contains("#9 CardFigure", ScreensManager.Instance.Describe());

            game.Click("Later", "summonResult");
            game.Click("Menu_List[0]", "getRewardeee");
            game.Click("OKBtn", "summon");
        }
    }

    [Fact]
    public void SummonsThePlayerCannotPayForOfferToBuyTheStonesOrGoToPayment()
    {
        using (GameRun game = OpenSummon("tenSummon"))
        {
            // Ten stones, three held: the seven missing cost 35 gems.
            game.Click("SummonItemGrid[1]/Do_Summon", "UserItemPrompt");
            Assert.Equal("x7", game.Text("useNum"));
            Assert.Equal("35", game.Text("ItemPrice"));
            game.Click("BuyOrUseBtn");
            // Also waits for the [connecting] marker to leave the description before the next
            // click.
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "itemBuy") && !ScreensManager.Instance.Describe().Contains("[connecting]"));
            Assert.Equal("7", game.Sent("itemBuy")["itemCount"]);

            // 500 gems, 100 held.
            game.Click("SummonItemGrid[2]/Do_Summon", "payment");
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "doGacha");
        }
    }

    private static int CanPay(int type, int subType, int count)
    {
        // Builds the cost object of type, subType and count that CanPurchase reads; the result is
        // how many times the player can pay it.
        return PropertyUtil.CanPurchase(new JObject(new JProperty("type", type), new JProperty("subType", subType), new JProperty("count", count)));
    }

    [Fact]
    public void ACostCanBePaidAsManyTimesAsThePlayerHoldsIt()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // Three stones at one each gives 3; 100 gems at 50 gives 2; 101 gems, more than held,
            // gives 0.
            Assert.Equal(3, CanPay(PropertyUtil.TypeItem, PropertyUtil.gachaTicketID, 1));
            Assert.Equal(2, CanPay(PropertyUtil.TypeRes, PropertyUtil.SubTypeGems, 50));
            Assert.Equal(0, CanPay(PropertyUtil.TypeRes, PropertyUtil.SubTypeGems, 101));
            Assert.Equal(0, CanPay(PropertyUtil.TypeRes, PropertyUtil.SubTypeExp, 1));
        }
    }
}
