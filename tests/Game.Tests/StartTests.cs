/*
 * Runs a full start through login and checks where it lands: the first request is login, the
 * player's name is in the playerinfo store, the menu state is shown, and the screen description
 * carries the chrome screen and the name label.
 */
using FC;
using Xunit;

/// <summary>
/// From the program's start to home.
/// </summary>
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void StartMountsSelectsTheServerLogsInAndArrivesHomeWithThePlayersStores()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();

            Assert.Equal("login", game.server.Requests[0].Id);
            Assert.Equal("Aria", Facade.Instance.dataStoreManager.GetValue("playerinfo", "name").ToString());
            Assert.True(Facade.Instance.stateManager.GetState("menu").isShow);
            Assert.Contains("[chrome]", FC.UI.ScreensManager.Instance.Describe());
            Assert.Contains("ID_Name: \"Aria\"", FC.UI.ScreensManager.Instance.Describe());
        }
    }
}
