using System.Linq;
using FC;
using FC.UI;
using Xunit;

/// <summary>
/// The mini game from its event center link: three chests, a round, the reward kept or
/// dismissed in the confirm dialog.
/// </summary>
[Collection("Engine")]
public class MiniGameTests
{
    /// <summary>Whether a touch on the node lands on it (no busy or loading screen above it).</summary>
    private static bool Reaches(string path)
    {
        UnityEngine.GameObject go = UITouch.FindTopmost(path);
        return go != null && path.EndsWith(go.name);
    }

    private static void PlayARoundFromTheEventCenter(GameRun game)
    {
        game.LogIn();
        game.Click("EventCenterBtn");
        game.RunUntil(() => ScreensManager.Instance.Describe().Contains("id_name: \"MiniGame\"") && Reaches("eventItemGrid[1]/id_name"));
        game.Click("eventItemGrid[1]");
        game.Click("goNowBtn");
        // A chest takes the touch once its box (the OTA prefab) is in.
        game.RunUntil(() => ScreensManager.Instance.Describe().Contains("playAni") && Reaches("ID_Option[1]/ID_Ani"));
        game.Click("ID_Option[1]/ID_Ani");
        game.RunUntil(() => game.Top == "miniGameConfirm");
    }

    [Fact]
    public void ARoundOpensTheChestsAndTheKeptRewardIsAdded()
    {
        using (GameRun game = new GameRun())
        {
            PlayARoundFromTheEventCenter(game);

            Assert.Equal("2", game.server.Requests.Last(r => r.Id == "playMiniGame").Fields["position"]);
            Assert.Contains("itemNum: \"X500\"", ScreensManager.Instance.Describe());
            game.Click("savebtn");
            game.RunUntil(() => game.Top == "confirmDialoge");
            Assert.Contains("mg.harvestkeep.desc", ScreensManager.Instance.Describe());
            Assert.Contains("ID_Gold: \"5500\"", ScreensManager.Instance.Describe());
        }
    }

    [Fact]
    public void ADismissedRewardTellsTheTokensStillNeededAndOkGoesBackToTheChests()
    {
        using (GameRun game = new GameRun())
        {
            PlayARoundFromTheEventCenter(game);
            Facade.Instance.dataStoreManager.SetValue<string>("string", string.Empty, "{\"mg\": {\"harvestdismiss\": {\"desc\": \"{0} more\"}}}");

            game.Click("cancelbtn");
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "dismissReward") && ScreensManager.Instance.Describe().Contains("okbtn"));
            // One token a play, none held: one more.
            Assert.Contains("infotip: \"1 more\"", ScreensManager.Instance.Describe());
            game.Click("okbtn");
            Assert.Equal("miniGame", game.Top);
        }
    }
}
