using System;
using System.IO;
using System.Linq;
using FC;
using FC.UI;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// A new player (stubs/GameServer/players/new: race 0, tutorial not done) is led through
/// the story, picks a faction, and is guided step by step until the tutorial ends at home.
/// </summary>
[Collection("Engine")]
public class TutorialTests
{
    public static readonly string NewPlayer = Path.Combine(AppContext.BaseDirectory, "players", "new");

    private static GameStateFTE Fte
    {
        get { return Facade.Instance.stateManager.GetState(GameStateFTE.StateName) as GameStateFTE; }
    }

    private static int NextStep()
    {
        FTEStep step = Fte.GetNextStep(1);
        return step == null ? -1 : step.id;
    }

    /// <summary>Logs in, taps through the story and picks the second faction (race 1).</summary>
    private static void PickFaction(GameRun game)
    {
        game.RunUntil(() => game.Top == "selectserver");
        game.Click("StartBtn");
        game.RunUntil(() => ScreensManager.Instance.Describe().Contains("ID_StoryString: \"faction1.story1\""));
        while (game.Top == "StoryBoard")
        {
            game.Click("StoryBoard");
        }
        game.RunUntil(() => game.Top == "FactionSelect");
        PlayerTouch.ClickShown(game, "Dwarf");
        game.RunUntil(() => UITouch.FindTopmost("ID_OK") != null);
    }

    [Fact]
    public void NewPlayerReadsTheStoryPicksAFactionAndIsGuidedHomeToTheQuestMap()
    {
        using (GameRun game = new GameRun(NewPlayer))
        {
            PickFaction(game);
            string desc = ScreensManager.Instance.Describe();
            Assert.Contains("ID_FactionName: \"faction.name.1\"", desc);
            Assert.Contains("ID_CardName: \"card.name.24005\"", desc);
            Assert.Contains("ID_HP: \"480\"", desc);

            game.Click("ID_OK");
            game.RunUntil(() => game.Top == "chrome" && UITouch.FindTopmost("ID_GuideMsg") != null);
            Assert.Equal(1, GameStateFTE.FTESelectRace);
            Assert.Contains("ID_GuideMsg: \"fte.step.40\"", ScreensManager.Instance.Describe());

            PlayerTouch.ClickShown(game, "ID_ClickArea");
            game.RunUntil(() => game.Top == "questmain" && NextStep() == 50);
            Assert.Contains("ID_GuideMsg: \"fte.step.50\"", ScreensManager.Instance.Describe());
        }
    }

    /// <summary>
    /// Every step of the first stage comes in its list order, each finished the way its guide asks
    /// (a tap on the highlight, a drag, the summoned card's profile closed; the server's steps by
    /// the faction's canned replies), and the last one, at home, reports the tutorial complete with
    /// the race chosen.
    /// </summary>
    [Fact]
    public void TheFirstStageRunsItsStepsInOrderAndCompletesWithTheChosenRace()
    {
        int[] order = { 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240, 250, 260, 270 };
        using (GameRun game = new GameRun(NewPlayer))
        {
            PickFaction(game);
            game.Click("ID_OK");
            foreach (int id in order)
            {
                FTEStep step = null;
                game.RunUntil(() => (step = Fte.GetNextStep(1)) != null && step.id == id, 30);
                if (step.drag != null)
                {
                    PlayerTouch.DragShown(game, step.drag.dragFrom, step.drag.dragTarget);
                }
                else if (id == 160)
                {
                    PlayerTouch.ClickShown(game, "ID_Close", 30);
                }
                else
                {
                    PlayerTouch.ClickShown(game, "ID_ClickArea", 30);
                }
            }

            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "completeFTE"));
            int[] reported = game.server.Requests.Where(r => r.Id == "fteStep").Select(r => int.Parse(r.Fields["step"])).Distinct().ToArray();
            Assert.Equal(order, reported);
            GameServer.ReceivedRequest complete = game.server.Requests.First(r => r.Id == "completeFTE");
            Assert.Equal("1", complete.Fields["fteId"]);
            Assert.Equal("1", complete.Fields["race"]);
            Assert.False(GameStateFTE.IsInFte);
        }
    }

    /// <summary>
    /// Saved progress (fteStepData): offline, a stage counts only when it was finished, so a player
    /// who left during it starts it again at home; online (test accounts), the steps up to the
    /// saved one are done and the next one is waited for.
    /// </summary>
    [Fact]
    public void SavedProgressRestartsAnUnfinishedStageOfflineAndResumesAfterTheSavedStepOnline()
    {
        string dir = Directory.CreateTempSubdirectory("resume").FullName;
        JObject login = JObject.Parse(File.ReadAllText(Path.Combine(NewPlayer, "login.json")));
        login["ds"]["playerinfo"]["race"] = 1;
        login["msgs"][0]["data"] = JArray.Parse("[{\"fteId\": 1, \"fteStep\": 110, \"fteStatus\": 0}]");
        File.WriteAllText(Path.Combine(dir, "login.json"), login.ToString());

        using (GameRun game = new GameRun(dir))
        {
            game.LogIn();
            game.RunUntil(() => UITouch.FindTopmost("ID_GuideMsg") != null);
            Assert.Equal(40, NextStep());
            Assert.Contains("ID_GuideMsg: \"fte.step.40\"", ScreensManager.Instance.Describe());

            GameStateFTE.m_bOffline = false;
            try
            {
                Fte.OnNetEvent("fteStepData", JArray.Parse("[{\"fteId\": 1, \"fteStep\": 110, \"fteStatus\": 0}]"));
                Assert.Equal(120, NextStep());
                Fte.OnNetEvent("fteStepData", JArray.Parse("[{\"fteId\": 1, \"fteStep\": 270, \"fteStatus\": 1}]"));
                Assert.True(Fte.IsStageComplete(1));
                Assert.Equal(-1, NextStep());
            }
            finally
            {
                GameStateFTE.m_bOffline = true;
            }
        }
    }
}

/// <summary>Touches that wait until their node is shown, as a player waits for the screen.</summary>
public static class PlayerTouch
{
    public static void ClickShown(GameRun game, string name, float seconds = 20f)
    {
        game.RunUntil(() => UITouch.FindTopmost(name) != null, seconds);
        // A screen's lists are linked to their handlers a moment after they show.
        game.Wait(0.5f);
        game.Click(name);
    }

    public static void DragShown(GameRun game, string from, string to)
    {
        game.RunUntil(() => UITouch.FindTopmost(from) != null && UITouch.FindTopmost(to) != null);
        game.Wait(0.5f);
        Assert.True(UITouch.Drag(UITouch.FindTopmost(from), UITouch.FindTopmost(to)), UITouch.lastReport);
        game.Wait(0.1f);
    }
}
