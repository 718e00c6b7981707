using System.Linq;
using Xunit;

/// <summary>
/// A city event on the quest map: its reward tiers and rankings (player and guild tabs),
/// and the reward a move reaches.
/// </summary>
[Collection("Engine")]
public class CityEventTests
{
    [Fact]
    public void TheRewardDialogShowsThePlayersThenTheGuildsTiers()
    {
        using (GameRun game = QuestTests.OpenCity(1))
        {
            game.Click("qm_cityevent_rewardbtn");
            // The wait is on the tier text, not the top state, so the reply has filled the dialog
            // before the top is checked.
            game.RunUntil(() => QuestTests.Shown().Contains("MightNum: \"1-10\""));
            Assert.Equal("cityevent_rewarddialog", game.Top);
            // The guild tab sends its own request, and its tiers replace the player tiers.
            game.Click("guildRankTab");
            game.RunUntil(() => QuestTests.Shown().Contains("MightNum: \"1-3\""));
            // The guild tier request names the event, whose id is 11.
            Assert.Equal("11", game.server.Requests.Last(r => r.Id == "cityEventGetGuildRankRwards").Fields["eventId"]);
        }
    }

    [Fact]
    public void TheRankDialogShowsPlayersThenGuilds()
    {
        using (GameRun game = QuestTests.OpenCity(1))
        {
            game.Click("Menu_List[0]");
            game.RunUntil(() => QuestTests.Shown().Contains("PlayerName: \"Bran\""));
            Assert.Equal("cityevent_rankdialog", game.Top);
            game.Click("guildRankTab");
            // The guild list replaces the player list, so Bran is no longer shown.
            game.RunUntil(() => QuestTests.Shown().Contains("PlayerName: \"Iron Wolves\""));
            Assert.DoesNotContain("PlayerName: \"Bran\"", QuestTests.Shown());
        }
    }

    [Fact]
    public void AMoveThatReachesARewardShowsItThenTheMenuAgain()
    {
        using (GameRun game = QuestTests.OpenCity(1))
        {
            game.Click("quest_area_info[0]");
            // Waiting for the go menu as well as the state makes sure the explore sidebar is ready
            // to be clicked.
            game.RunUntil(() => game.Top == "questexplore" && QuestTests.Shown().Contains("\"sidebar.quest.go\""));
            game.Click("Menu_List[0]");
            game.RunUntil(() => game.Top == "cityevent_genrewarddialog");
            Assert.Contains("CoinValue: \"200\"", QuestTests.Shown());
            game.Click("OKButton");
            // After OK, explore shows its menu again, with the event counter at the reward's 200.
            game.RunUntil(() => game.Top == "questexplore" && QuestTests.Shown().Contains("\"sidebar.quest.go\""));
            Assert.Contains("cityevent_number: \"200\"", QuestTests.Shown());
        }
    }

    [Fact]
    public void ACityLevelEntersTheCityEventEvenAfterANormalCityWasOpened()
    {
        using (GameRun game = QuestTests.OpenCity(0))
        {
            // A normal city is open first. Menu_List[2] opens the city list, and the second city
            // holds level 1101.
            game.Click("Menu_List[2]");
            game.Click("questCities[1]/response_area");
            game.RunUntil(() => QuestTests.Shown().Contains("quest_level_1101"));
            game.Click("quest_area_info[0]");
            game.RunUntil(() => game.Top == "questexplore");
            // The level is entered as a city event area with id 1101, never through questEnter,
            // even though a normal city was open before.
            Assert.Equal("1101", game.server.Requests.Last(r => r.Id == "cityEventEnterArea").Fields["id"]);
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "questEnter");
        }
    }
}
