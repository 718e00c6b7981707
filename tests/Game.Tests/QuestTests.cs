/*
 * Exercises the quest map and the QuestEventMgr command queue, which plays popups one at a time:
 * dialog, card reward, boss, level up and point allocation. Tests that push commands first clear
 * the queue and null the context on the shared Instance. Shown reads the screen dump, and Contents
 * reads a data store's whole value. OpenCity compares that store value by reference to tell when
 * the map's own reply has replaced what the login left.
 */
using System.Linq;
using FC;
using FC.UI;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The quest map, exploring a level, and what a move brings (the quest command queue).
/// </summary>
[Collection("Engine")]
public class QuestTests
{
    public static string Shown()
    {
        return ScreensManager.Instance.Describe();
    }

    /// <summary>The contents of a store (a reply that writes the store replaces them).</summary>
    public static object Contents(string store)
    {
        return Facade.Instance.dataStoreManager.GetDataStore(store).GetValue(string.Empty);
    }

    /// <summary>
    /// Logs in, opens the quest map from the sidebar and, once the map's reply is in (it would
    /// close an area opened before it), picks city i of the map list.
    /// </summary>
    public static GameRun OpenCity(int city)
    {
        GameRun game = new GameRun();
        QuestEventMgr.Instance.ClearCommandList();
        QuestEventMgr.Instance.contex = null;
        game.LogIn();
        // Holds the object the login wrote. The wait below ends when the store holds a different
        // object, which means the map reply has replaced it.
        object loginMaps = Contents("mapList");
        game.Click("Menu_List[1]");
        game.RunUntil(() => game.Top == "questmain" && Contents("mapList") != loginMaps);
        game.Click("questCities[" + city + "]/response_area");
        // The two cities are told apart by a level id that only that city's area list shows.
        game.RunUntil(() => Shown().Contains(city == 0 ? "quest_level_101" : "quest_level_1101"));
        return game;
    }

    [Fact]
    public void AMoveShowsItsDialogCardAndBossThenTheLevelUpAndThePointsSpent()
    {
        using (GameRun game = OpenCity(0))
        {
            game.Click("quest_area_info[1]");
            game.RunUntil(() => game.Top == "questexplore" && Shown().Contains("\"sidebar.quest.go\""));
            // The go entry sends a single questMove, and the popups that follow come from its
            // reply.
            game.Click("Menu_List[0]");

            game.RunUntil(() => game.Top == "questdialog");
            Assert.Contains("ID_Content: \"A wounded scout points the way to the wolf den.\"", Shown());
            game.Click("Panel");
            game.RunUntil(() => game.Top == "cardreward");
            Assert.Contains("card_bossname: \"card.name.1004\"", Shown());
            game.Click("Panel");
            // A click right after the card reward appears does not close it. After 1.5 s of game
            // time the same click does.
            Assert.Equal("cardreward", game.Top);
            game.Wait(1.5f);
            game.Click("Panel");
            game.RunUntil(() => game.Top == "bossappear");
            Assert.Contains("bossName: \"boss.name.1\"", Shown());
            game.Click("cacelButton");

            // Closing the boss popup lets the queue go on to the level up.
            game.RunUntil(() => game.Top == "levelup");
            Assert.Contains("lv_level_text: \"11\"", Shown());
            game.Click("lv_main");
            game.RunUntil(() => game.Top == "playeraddpoint");
            // The player is at level 11 with 4 free points. One goes to AP and one to BP before
            // the save.
            Assert.Contains("ps_avalible_point: \"4\"", Shown());
            game.Click("ps_ap_add");
            game.Click("ps_bp_add");
            game.Click("ps_save");

            game.RunUntil(() => game.Top == "questexplore" && Shown().Contains("\"sidebar.quest.go\""));
            // allocatePoints may still be in flight when the explore screen returns, so it is
            // waited for on its own.
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "allocatePoints"));
            var allocate = game.server.Requests.Single(r => r.Id == "allocatePoints");
            Assert.Equal("1", allocate.Fields["AP"]);
            Assert.Equal("1", allocate.Fields["BP"]);
            game.RunUntil(() => Shown().Contains("APText: \"51/51\""));
            Assert.Contains("qe_level_text: \"11\"", Shown());
            Assert.Single(game.server.Requests, r => r.Id == "questMove");
            // After every popup has played, the queue is empty.
            Assert.False(QuestEventMgr.Instance.HasCommand());
        }
    }

    [Fact]
    public void QueuedPopupsPlayOneAtATimeInTheOrderPushed()
    {
        using (GameRun game = new GameRun())
        {
            QuestEventMgr.Instance.ClearCommandList();
            QuestEventMgr.Instance.contex = null;
            game.LogIn();
            QuestEventMgr.Instance.PushLevelUpCommand(JObject.Parse("{\"pointsChange\": 2}"));
            // Both commands are queued together. The point dialog must not replace the level up,
            // which stays on top until it is clicked, even after a second of game time.
            QuestEventMgr.Instance.PushApplyPointCommand(null);

            Assert.Equal("levelup", game.Top);
            game.Wait(1f);
            Assert.Equal("levelup", game.Top);
            Assert.True(QuestEventMgr.Instance.HasNoRunCommand());

            game.Click("lv_main");
            game.RunUntil(() => game.Top == "playeraddpoint");
            game.Click("ps_close_btn");
            game.Wait(0.1f);

            // Closing the point dialog without saving brings back the home chrome with an empty
            // queue and sends no allocatePoints.
            Assert.Equal("chrome", game.Top);
            Assert.False(QuestEventMgr.Instance.HasCommand());
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "allocatePoints");
        }
    }

    [Fact]
    public void ThePointDialogIsSkippedWhenNoFreePointsAreLeft()
    {
        using (GameRun game = new GameRun())
        {
            QuestEventMgr.Instance.ClearCommandList();
            QuestEventMgr.Instance.contex = null;
            game.LogIn();
            // With zero free points, the point command ends without showing its dialog.
            Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue("points", 0);

            QuestEventMgr.Instance.PushApplyPointCommand(null);
            game.Wait(0.1f);

            Assert.Equal("chrome", game.Top);
            Assert.False(QuestEventMgr.Instance.HasCommand());
        }
    }

    [Fact]
    public void PointsAddedToStaminaAndManaStayWithinTheFreePoints()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // Pushes the point dialog directly, outside the quest queue.
            FC.State.GameState.PushState("playeraddpoint", null);
            game.RunUntil(() => game.Top == "playeraddpoint");

            game.Click("ps_ap_add");
            game.Click("ps_bp_add");
            game.Click("ps_ap_add");
            // The player has 2 free points. The first AP add and the BP add take both, so the
            // second AP add is refused and stamina stays at 1.
            Assert.Contains("ps_stamina_addpoint: \"1\"", Shown());
            Assert.Contains("ps_mana_addpoint: \"1\"", Shown());
            Assert.Contains("ps_avalible_point: \"0\"", Shown());

            // The first minus returns mana's one point. The second finds mana at 0 and changes
            // nothing, leaving 1 free point.
            game.Click("ps_bp_minus");
            game.Click("ps_bp_minus");
            Assert.Contains("ps_mana_addpoint: \"0\"", Shown());
            Assert.Contains("ps_avalible_point: \"1\"", Shown());
        }
    }
}
