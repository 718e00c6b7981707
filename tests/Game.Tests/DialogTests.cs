/*
 * The first test waits for the server-select screen and pushes the confirm dialog with
 * GameState.PushState, as any prompt does. The second test only starts the Facade, loads a string
 * table into the "string" store, and calls StringUtil.GetString.
 */
using FC;
using FC.State;
using FC.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The confirm dialog every prompt of the game goes through, and the string table lookups.
/// </summary>
[Collection("Engine")]
public class DialogTests
{
    [Fact]
    public void ConfirmDialogPopsItselfThenCallsBackWithTheButtonPressed()
    {
        using (GameRun game = new GameRun())
        {
            game.RunUntil(() => game.Top == "selectserver");
            string topInCallback = null;
            bool? pressed = null;
            // Both flags show OK and Cancel. The callback records the button and which state was
            // on top at that moment.
            ConfirmDialogeData data = new ConfirmDialogeData("guild.leave.confirm", string.Empty, ConfirmDialogeData.ButtonFlag.Both,
                ok => { pressed = ok; topInCallback = game.Top; });

            GameState.PushState("confirmDialoge", data);
            game.Wait(0.1f);
            Assert.Contains("ConfirmDialoge_Desc: \"guild.leave.confirm\"", ScreensManager.Instance.Describe());
            game.Click("ButtonCancel");

            Assert.False(pressed);
            // The dialog is already gone when the callback runs, so the state under it is on top.
            Assert.Equal("selectserver", topInCallback);
        }
    }

    [Fact]
    public void StringsComeFromTheTableWithTheirArgumentsAndMissingOnesShowTheirKey()
    {
        TestGame.StartFacade();
        Facade.Instance.dataStoreManager.SetValue<string>("string", string.Empty, "{\"error\": {\"7\": \"No {0} left\"}}");

        // The key "Error.7" finds the table's "error" entry "7", and its {0} is replaced by the
        // argument.
        Assert.Equal("No gems left", StringUtil.GetString("Error.7", "gems"));
        // A key missing from the table comes back as the key in lower case.
        Assert.Equal("guild.create.guildnamedesc", StringUtil.GetString("guild.create.guildnameDesc"));
        // stringTest is static and adds "@" to a missing key. The finally block resets it so other
        // tests see the normal lookup.
        GameStateSelectServer.stringTest = true;
        try
        {
            Assert.Equal("@guild.create.guildnamedesc", StringUtil.GetString("guild.create.guildnameDesc"));
        }
        finally
        {
            GameStateSelectServer.stringTest = false;
        }
    }
}
