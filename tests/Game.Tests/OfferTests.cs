using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FC;
using Newtonsoft.Json.Linq;
using Xunit;
using static JobSteps;

/// <summary>
/// The offer tool (opened by the home heartbeat and by its event center link), the
/// beginner offer and the event center. The player "offers" has both offers.
/// </summary>
[Collection("Engine")]
public class OfferTests
{
    private static readonly string Offers = Path.Combine(AppContext.BaseDirectory, "players", "offers");

    [Fact]
    public void TheHomeHeartbeatPopsUpTheOfferAndItsEventCenterLinkOpensItAgain()
    {
        using (GameRun game = Start(Offers))
        {
            game.LogIn();
            game.RunUntil(() => game.Top == "OfferTool");
            Assert.True(Shows("title: \"Starter Pack\""));
            Assert.True(Shows("curOfferIndex: \"1 / 1\""));
            Assert.Equal("1", game.server.Requests.Single(r => r.Id == "getOfferInfo").Fields["auto"]);

            Tap(game, "CloseBtn");
            OpenEvent(game, 2);
            game.RunUntil(() => game.Top == "OfferTool");
            Assert.Equal("0", game.server.Requests.Last(r => r.Id == "getOfferInfo").Fields["auto"]);
        }
    }

    [Fact]
    public void TheBeginnerOfferFromTheEventCenterShowsThePackAndBuysThroughTheGemShop()
    {
        using (GameRun game = Start(Offers))
        {
            game.LogIn();
            game.RunUntil(() => game.Top == "OfferTool");
            Tap(game, "CloseBtn");
            OpenEvent(game, 1);
            game.RunUntil(() => game.Top == "BeginnerOffer");
            Assert.True(Shows("APValue: \"50\""));
            Assert.True(Shows("CardValue: \"card.name.1005 X 1\""));

            Tap(game, "BuyBtn");
            game.RunUntil(() => game.Top == "payment");
        }
    }

    [Fact]
    public void TheEventCenterOpensFromHomeAndItsEventLeadsToItsModule()
    {
        using (GameRun game = Start())
        {
            game.LogIn();
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "heartbeat"));
            OpenEvent(game, 0);
            game.RunUntil(() => game.Top == "summon");
            // This player's heartbeat names an offer but does not open it.
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "getOfferInfo");
        }
    }

    [Fact]
    public void AnEventWithADayAndAnHourLeftShowsTheDay()
    {
        using (GameRun game = Start())
        {
            game.LogIn();
            Tap(game, "EventCenterBtn");
            game.RunUntil(() => game.Top == "eventCenter" && !string.IsNullOrEmpty(game.Text("eventItemGrid[0]/id_Time")));
            // The summon event has 90000 s left.
            Assert.Equal("1arena.listitem.downcount.day", game.Text("eventItemGrid[0]/id_Time"));
        }
    }

    [Fact]
    public void OffersPastTheirEndTimeGoAndTheToolClosesWithTheLast()
    {
        using (GameRun game = Start(Offers))
        {
            game.LogIn();
            game.RunUntil(() => game.Top == "OfferTool");

            JArray offers = Facade.Instance.dataStoreManager.GetDataStore("DataStore_OfferTool").GetValue("offers") as JArray;
            offers[0]["endTime"] = FC.Time.Now - 1;
            game.RunUntil(() => game.Top == "chrome");
            Assert.False(GameStateOfferTool.haveOffer);
        }
    }

    /// <summary>
    /// A run from the program's start: the heartbeat clock is a static the last run left set.
    /// </summary>
    private static GameRun Start(params string[] replyDirs)
    {
        typeof(GameStateOfferTool).GetField("m_updateOfferToolTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
        return new GameRun(replyDirs);
    }

    /// <summary>Home's event center button, the event at the index, go now.</summary>
    private static void OpenEvent(GameRun game, int index)
    {
        Tap(game, "EventCenterBtn");
        game.RunUntil(() => game.Top == "eventCenter" && Shows("EventItem"));
        Tap(game, "eventItemGrid[" + index + "]");
        Tap(game, "goNowBtn");
    }
}
