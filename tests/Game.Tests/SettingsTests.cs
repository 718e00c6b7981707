/*
 * Opens the settings from the tenth sidebar entry of a logged-in game and checks what its choices
 * do. Results are read from the screen dump, player prefs, the app language and the server's
 * request log. Restart is called on the same GameRun, so choices that persist can be checked after
 * the game starts again. The last test loads a player from the fivestar reply directory, summons,
 * and checks the freeze time that the rate prompt stores in player prefs.
 */
using System;
using System.IO;
using System.Linq;
using FC;
using FC.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings from the sidebar (sound toggles, language, partner promotion, game center),
/// and the rate prompt.
/// </summary>
[Collection("Engine")]
public class SettingsTests
{
    private static void OpenSettings(GameRun game)
    {
        game.LogIn();
        game.Click("Menu_List[9]");
        game.RunUntil(() => game.Top == "Settings");
    }

    [Fact]
    public void MusicAndSoundTurnedOffStayOffAfterARestart()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            game.Click("MusicOff");
            game.Click("SFXOff");

            game.Restart();
            OpenSettings(game);

            string shown = ScreensManager.Instance.Describe();
            // The newline ends the node name, so the check does not also match a longer name that
            // starts the same way.
            Assert.Contains("MusicOffSel\n", shown);
            Assert.Contains("SFXOffSel\n", shown);
            Assert.DoesNotContain("MusicOnSel\n", shown);
        }
    }

    [Fact]
    public void ANewLanguageAsksToRestartAndStaysAfterIt()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            game.Click("ID_Language");
            game.RunUntil(() => game.Top == "Language");
            // Picks the second language, then saves. A language other than the one in use asks to
            // restart.
            game.Click("gridLang[1]");
            game.Click("Menu_List[0]");

            Assert.Contains("ConfirmDialoge_Desc: \"setting.tip.savelanguage\"", ScreensManager.Instance.Describe());
            game.Click("ButtonOK");
            game.RunUntil(() => game.Top == "selectserver");
            // After OK the game returns to server selection, and the second language is French.
            Assert.Equal("fr", AppMgr.GetAppLang());
        }
    }

    [Fact]
    public void SavingTheLanguageInUseLeavesWithoutAPrompt()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            game.Click("ID_Language");
            game.RunUntil(() => game.Top == "Language");
            // Saving without a change closes the language screen with no confirm dialog.
            game.Click("Menu_List[0]");

            Assert.Equal("Settings", game.Top);
        }
    }

    [Fact]
    public void JoiningThePartnerPromotionLinksTheAccountAndDropsItsEntry()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            Assert.Contains("sidebar.chrome.syvora", ScreensManager.Instance.Describe());
            game.Click("Menu_List[3]");
            // The join form's mail field is sent with the join request, and success removes the
            // promotion entry from the settings.
            game.Click("ID_Button_Join");
            game.RunUntil(() => game.Top == "SyvoRaJoinSign");
            UITouch.Type(UITouch.FindTopmost("ID_Input_Mail"), "aria@example.com");
            UITouch.Type(UITouch.FindTopmost("ID_Input_Password"), "secret");
            game.Click("ID_Button_OK");
            game.RunUntil(() => game.Top == "confirmDialoge");

            // Reads the newest request, so the join must be the last one the server received.
            Assert.Equal("aria@example.com", game.server.Requests.Last().Fields["mail"]);
            Assert.Contains("syvora.join.success", ScreensManager.Instance.Describe());
            Assert.DoesNotContain("sidebar.chrome.syvora", ScreensManager.Instance.Describe());
        }
    }

    [Fact]
    public void HelpShowsItsFirstPageAndTheAccountScreenSaysNoIdIsBound()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            game.Click("Menu_List[0]");
            // The account screen says no id is bound. It is closed before the help opens.
            Assert.Contains("ID_Status: \"privetorid.unbound\"", ScreensManager.Instance.Describe());
            game.Click("ID_Close");
            game.Click("ID_Help");
            game.Wait(0.2f);

            Assert.Contains("ContentLabel: \"help.content.1\"", ScreensManager.Instance.Describe());
        }
    }

    [Fact]
    public void TheGameCenterDialogOpensOnlyWhenSignedIn()
    {
        using (GameRun game = new GameRun())
        {
            OpenSettings(game);
            game.Click("Menu_List[2]");
            // With no signed-in player, half a second later the settings are still on top and no
            // dialog has opened.
            game.Wait(0.5f);

            Assert.Equal("Settings", game.Top);
        }
    }

    [Fact]
    public void AFiveStarSummonAsksForARatingThenWaitsThirtyDaysAfterThanks()
    {
        using (GameRun game = new GameRun(Path.Combine(AppContext.BaseDirectory, "players", "fivestar")))
        {
            game.LogIn();
            game.Click("Menu_List[0]");
            game.RunUntil(() => game.Top == "summon");
            game.Click("SummonItemGrid[0]/Do_Summon");
            game.RunUntil(() => game.Top == "AppIRater");
            // Seconds since 1970 from the local clock, for comparison with the stored freeze time.
            int now = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            // No spending yet: the next prompt may come five days on.
            Assert.InRange(PlayerPrefs.GetInt("irater_freeze_time") - now, 5 * 86400 - 60, 5 * 86400);

            game.Click("Thanks");
            // After Thanks the freeze lies 30 days, 2592000 s, ahead. The 60 s lower margin covers
            // the time spent during the run.
            Assert.InRange(PlayerPrefs.GetInt("irater_freeze_time") - now, 30 * 86400 - 60, 30 * 86400);
            ((GameStateRate)Facade.Instance.stateManager.GetState("AppIRater")).OpenAppIRaterDlg();
            // Asking for the rate dialog directly while the freeze is set does not show it, so the
            // summon result stays on top.
            Assert.Equal("summonResult", game.Top);
        }
    }
}
