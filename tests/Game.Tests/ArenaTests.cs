/*
 * Logs in, opens the arena lobby from the home menu's item at index 4 and checks its ticket count,
 * then opens the tournament rewards. There it checks the rank bands, a reward amount, the
 * countdown and the tournament id sent to the server, and closes back to the lobby.
 */
using System.Linq;
using FC.UI;
using Xunit;

/// <summary>
/// The arena lobby from home, and the arena tournament's rewards.
/// </summary>
[Collection("Engine")]
public class ArenaTests
{
    [Fact]
    public void TheArenaLobbyShowsTheTicketsAndOpensTheTournamentRewardsByRank()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            PlayerTouch.ClickShown(game, "Menu_List[4]");
            game.RunUntil(() => game.Top == "arenaLobby" && UITouch.FindTopmost("TicketNum") != null);
            Assert.Contains("TicketNum: \"0\"", ScreensManager.Instance.Describe());

            game.Click("RewardBtn");
            game.RunUntil(() => game.Top == "TournamentReward" && UITouch.FindTopmost("RankTip") != null);
            game.Wait(0.1f);
            string shown = ScreensManager.Instance.Describe();
            Assert.Contains("RankTip: \"pvp.rewards.tab.rank  1 - 10\"", shown);
            Assert.Contains("itemNum: \"X50\"", shown);
            Assert.Contains("RankTip: \"pvp.rewards.tab.rank  11 - 100\"", shown);
            // The pattern accepts 24:00:00 or a time in 23:59:5x, since a few seconds can pass
            // before the screen is read.
            Assert.Matches("CountDownLabel: \"(24:00:00|23:59:5\\d)\"", shown);
            Assert.Equal("arena", game.server.Requests.Single(r => r.Id == "getTournamentReward").Fields["tournamentId"]);

            game.Click("CloseBtn");
            game.RunUntil(() => game.Top == "arenaLobby");
            Assert.Contains("Menu_Desc: \"sidebar.arena.challenge\"", ScreensManager.Instance.Describe());
        }
    }
}
