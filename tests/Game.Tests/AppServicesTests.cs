/*
 * Drives the whole app through a GameRun, one per test inside a using block, and checks what is
 * shown through ScreensManager.Instance.Describe() and the run's Top screen. Some tests start from
 * a named player directory loaded by Player, and the rest use the default run. LogInWithStrings
 * waits for server select, stores a JSON string table under the "string" key of the data store,
 * then presses Start and waits for the confirm dialog, so the dialog text is built from that
 * table. The Engine collection keeps these tests from running in parallel with other tests in that
 * collection, since they share singletons such as Facade.Instance and AppMgr.Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FC;
using FC.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// What the app does when the server demands it (logic error, restart, maintenance, forced
/// upgrade: variant players whose event center reply at home carries the demand), on a refused
/// login, on a transport failure, on the back key and on a resume a day after login.
/// </summary>
[Collection("Engine")]
public class AppServicesTests
{
    /// <summary>
    /// The name is resolved under the players folder beside the test binaries, so each variant
    /// player is a directory there.
    /// </summary>
    private static GameRun Player(string name)
    {
        return new GameRun(Path.Combine(AppContext.BaseDirectory, "players", name));
    }

    private static void LogInWithStrings(GameRun game, string strings)
    {
        game.RunUntil(() => game.Top == "selectserver");
        // The table is stored before Start is pressed, so keys such as error 7 or the maintenance
        // text already resolve when the dialog opens.
        Facade.Instance.dataStoreManager.SetValue<string>("string", string.Empty, strings);
        game.Click("StartBtn");
        game.RunUntil(() => game.Top == "confirmDialoge");
    }

    [Fact]
    public void AServerLogicErrorShowsItsTextWithItsParamsAndOkCarriesOn()
    {
        using (GameRun game = Player("servererror"))
        {
            // Error 7's text "No {0} left" takes its parameter from the servererror player's
            // reply, and the assertion expects gems, so the dialog reads "No gems left".
            LogInWithStrings(game, "{\"error\": {\"7\": \"No {0} left\"}}");

            Assert.Contains("ConfirmDialoge_Desc: \"No gems left\"", ScreensManager.Instance.Describe());
            game.Click("ButtonOK");
            // After OK the chrome screen is on top again, so a logic error does not end the
            // session.
            Assert.Equal("chrome", game.Top);
        }
    }

    [Fact]
    public void ARestartDemandRestartsTheGameOnOk()
    {
        using (GameRun game = Player("restart"))
        {
            game.LogIn();
            game.RunUntil(() => game.Top == "confirmDialoge");
            // No string table is set in this test, so the assertion matches the key as it stands.
            Assert.Contains("game.restart.configchange", ScreensManager.Instance.Describe());

            game.Click("ButtonOK");
            game.RunUntil(() => game.Top == "selectserver");
        }
    }

    [Fact]
    public void AForcedUpgradeCannotBeDismissed()
    {
        using (GameRun game = Player("upgrade"))
        {
            game.LogIn();
            game.RunUntil(() => game.Top == "confirmDialoge");
            Assert.Contains("game.restart.forceupgrade", ScreensManager.Instance.Describe());

            // The OpenURL call shows up on standard output, so Console.Out is captured for the
            // click and restored in finally even if the click throws, which keeps the output of
            // later tests untouched.
            StringWriter output = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                game.Click("ButtonOK");
            }
            finally
            {
                Console.SetOut(stdout);
            }
            // The dialog is still on top after OK: the press opens the download address instead of
            // closing the dialog.
            Assert.Equal("confirmDialoge", game.Top);
            // The address the login reply gave.
            Assert.Contains("[OpenURL] https://apps.example/cardgame/download", output.ToString());
        }
    }

    [Fact]
    public void ARefusedLoginGoesBackToServerSelectToTryAgain()
    {
        using (GameRun game = Player("refused"))
        {
            game.RunUntil(() => game.Top == "selectserver");
            game.Click("StartBtn");
            game.RunUntil(() => game.Top == "confirmDialoge");
            game.Click("ButtonOK", "selectserver");
            game.Click("StartBtn");
            // Waiting for a second login request proves that the retry reaches the server, not
            // only that the screen changed.
            game.RunUntil(() => game.server.Requests.Count(r => r.Id == "login") == 2);
        }
    }

    [Fact]
    public void MaintenanceCountsDownWithoutButtonsThenRestarts()
    {
        using (GameRun game = Player("maintenance"))
        {
            LogInWithStrings(game, "{\"game\": {\"maintainance\": \"Back in {0}\"}}");
            // Ten seconds left (nine and a bit, as float time has it).
            Assert.Matches("\"Back in 00:00:(10|09)\"", ScreensManager.Instance.Describe());
            Assert.DoesNotContain("ButtonOK", ScreensManager.Instance.Describe());

            // After 5.25 more seconds, about five seconds remain, and the pattern accepts 04 or 05
            // because float time can land on either side of the second.
            game.Wait(5.25f);
            Assert.Matches("\"Back in 00:00:0[45]\"", ScreensManager.Instance.Describe());
            // When the countdown ends, the game goes back to server select with no button pressed.
            game.RunUntil(() => game.Top == "selectserver");
        }
    }

    [Fact]
    public void ATransportFailureOffersARetryThatSendsTheRequestAgain()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // The port is kept so the server can come back on the same address the client already
            // uses.
            int port = game.server.Port;
            game.server.Stop();
            // Opening the event center sends a request, and that request fails while the server is
            // stopped.
            game.Click("EventCenterBtn");
            game.RunUntil(() => game.Top == "confirmDialoge");
            Assert.Contains("common.network.retry", ScreensManager.Instance.Describe());

            game.server.Start(port);
            game.Click("ButtonOK");
            // OK sends the request again, and reaching the event center shows that the retry got
            // its reply.
            game.RunUntil(() => game.Top == "eventCenter");
        }
    }

    [Fact]
    public void TheBackKeyLeavesAModuleOnEveryVisitAndAtHomeAsksToQuit()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // Two visits check that the back key still leaves the module after it has been opened
            // and left once.
            for (int visit = 0; visit < 2; visit++)
            {
                game.Click("Menu_List[0]", "summon");
                Input.QueueKeyUp(KeyCode.Escape);
                game.RunUntil(() => game.Top == "chrome");
            }
            Input.QueueKeyUp(KeyCode.Escape);
            // The short wait lets the key be handled before the screen is read.
            game.Wait(0.1f);
            Assert.Contains("common.restartgame", ScreensManager.Instance.Describe());

            game.Click("ButtonOK");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void AResumeADayAfterLoginAsksToRestart()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // A pause and resume right after login leaves chrome on top with no restart prompt,
            // which is the baseline for the second resume.
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.Equal("chrome", game.Top);

            // loginDTime is private, so reflection moves it back one day and the next resume looks
            // like it comes a day after login.
            typeof(AppMgr).GetField("loginDTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppMgr.Instance, DateTime.Now.AddDays(-1));
            Engine.Pause(true);
            Engine.Pause(false);
            game.Wait(0.1f);
            Assert.Contains("game.restart.dayloop", ScreensManager.Instance.Describe());
        }
    }
}
