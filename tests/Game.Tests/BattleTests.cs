/*
 * Plays fights through a GameRun. FightTheLevelBoss logs in, walks from home to the quest map, the
 * first city and level 102, and goes through Versus into Battle; ArenaPlayer points at the player
 * directory used for the arena fight. The tests wait on the described screen text or the battle
 * data store, passing 30 as RunUntil's second argument wherever the fight has to play out. The
 * last test writes an edited copy of the default bossBattle reply to a temp directory and runs the
 * game from there, so the test itself sets the battle's squads, steps and winner.
 */
using System;
using System.IO;
using System.Linq;
using FC;
using FC.UI;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// A fight from a quest level's boss (Versus, Battle, PVEResult) and from the arena
/// (PVPResult), played on the engine's frames from the battle reply; and the battle's rules.
/// </summary>
[Collection("Engine")]
public class BattleTests
{
    public static readonly string ArenaPlayer = Path.Combine(AppContext.BaseDirectory, "players", "arena");

    private static string Shown()
    {
        return ScreensManager.Instance.Describe();
    }

    /// <summary>From home to the quest map's first city and its boss level, then into the fight.</summary>
    private static void FightTheLevelBoss(GameRun game)
    {
        game.LogIn();
        PlayerTouch.ClickShown(game, "Menu_List[1]");
        PlayerTouch.ClickShown(game, "1/response_area");
        PlayerTouch.ClickShown(game, "quest_level_102");
        game.RunUntil(() => game.Top == "Versus");
        PlayerTouch.ClickShown(game, "Menu_List[0]");
        game.RunUntil(() => game.Top == "Battle");
    }

    [Fact]
    public void ALevelBossFightPlaysToItsEndAndTheResultShowsTheRewards()
    {
        using (GameRun game = new GameRun())
        {
            FightTheLevelBoss(game);
            // Waiting for the midway HP of 385/840 shows the fight playing out before the result
            // screen appears.
            game.RunUntil(() => Shown().Contains("ID_HP: \"385/840\""), 30);
            game.RunUntil(() => game.Top == "PVEResult" && UITouch.FindTopmost("ExpValue") != null, 30);

            string shown = Shown();
            Assert.Contains("ResultLable: \"pve.result.victory\"", shown);
            Assert.Contains("ExpValue: \"50\"", shown);
            Assert.Contains("GoldValue: \"100\"", shown);
            Assert.Contains("FpValue: \"10\"", shown);
            Assert.Contains("ItemList\n    #0 CommonItem", shown);
            // After the win, the rival squad_1's HP in the battle data store is 0.
            Assert.Equal(0, Facade.Instance.dataStoreManager.GetDataStore(GameStateBattle.DataStore_Battle).GetValue<int>("battle.rivalSquads.squad_1.HP"));
            // Exactly one bossBattle request, with battleId 201, is sent for the fight.
            Assert.Single(game.server.Requests, r => r.Id == "bossBattle" && r.Fields["battleId"] == "201");

            game.Click("Menu_List[1]", "questmain");
        }
    }

    [Fact]
    public void AnArenaChallengeEndsOnTheArenaResultWithItsPointsAndReturnsToTheLobby()
    {
        using (GameRun game = new GameRun(ArenaPlayer))
        {
            game.LogIn();
            PlayerTouch.ClickShown(game, "Menu_List[4]");
            game.RunUntil(() => game.Top == "arenaLobby");
            PlayerTouch.ClickShown(game, "Menu_List[0]");
            game.RunUntil(() => game.Top == "Versus");
            PlayerTouch.ClickShown(game, "Menu_List[0]");
            game.RunUntil(() => game.Top == "PVPResult" && UITouch.FindTopmost("TotalPointsValue") != null, 30);

            string shown = Shown();
            Assert.Contains("ResultLable: \"pvp.result.title.victory\"", shown);
            Assert.Contains("ResultValue: \"10\"", shown);
            Assert.Contains("DominationValue: \"5\"", shown);
            Assert.Contains("StreakBounsValue: \"2\"", shown);
            Assert.Contains("TotalPointsValue: \"17\"", shown);
            // The arena fight's request carries bigArena set to arena.
            Assert.Equal("arena", game.server.Requests.Single(r => r.Id == "arenaBattle").Fields["bigArena"]);

            game.Click("Menu_List[1]", "arenaLobby");
        }
    }

    /// <summary>
    /// The own squads are packed to the right of the three panels; a hit larger than a squad's HP
    /// leaves it at 0, a heal stops at its max HP, and a lost fight ends on defeat.
    /// </summary>
    [Fact]
    public void HitsStopAtZeroHealsAtMaxHPAndALostFightShowsDefeat()
    {
        // Each run gets a fresh temp directory holding only the edited reply, and the GameRun is
        // pointed at that directory.
        string dir = Directory.CreateTempSubdirectory("battle").FullName;
        JObject reply = JObject.Parse(File.ReadAllText(Path.Combine(HttpStandIn.DefaultRepliesDir, "bossBattle.json")));
        JObject data = (JObject)reply["msgs"][0]["data"];
        JObject battle = (JObject)data["battle"];
        ((JObject)battle["selfSquads"]).Remove("squad_2");
        // In step one, the rival's squad_1 hits the own squad_1 for 2000, more than its 1150 HP,
        // so it ends at 0 rather than -850. In step two, squad_3 heals itself by 100 while already
        // at 540, so it stays at 540.
        battle["steps"] = JArray.Parse(
            "[{\"side\": \"rival\", \"squad\": \"squad_1\", \"effects\": [{\"side\": \"self\", \"squad\": \"squad_1\", \"effectType\": \"normalAttack\", \"effectNum\": 2000, \"effectId\": 1}]}," +
            " {\"side\": \"self\", \"squad\": \"squad_3\", \"effects\": [{\"side\": \"self\", \"squad\": \"squad_3\", \"effectType\": \"HP\", \"effectNum\": 100, \"effectId\": 2}]}]");
        // The final squad lists are removed so that the HP values checked at the end are the ones
        // left by the two steps.
        battle.Remove("finalSelfSquads");
        battle.Remove("finalRivalSquads");
        // Winner 2 makes this fight a loss, shown as pve.result.defeated.
        battle["winner"] = 2;
        File.WriteAllText(Path.Combine(dir, "bossBattle.json"), reply.ToString());

        using (GameRun game = new GameRun(dir))
        {
            FightTheLevelBoss(game);
            game.RunUntil(() => Shown().Contains("ID_Left_Team2\n    ID_HP: \"1150/1150\""));
            Assert.DoesNotContain("ID_Left_Team1", Shown());
            Assert.Contains("ID_Left_Team3\n    ID_HP: \"540/540\"", Shown());

            game.RunUntil(() => Shown().Contains("ID_Left_Team2\n    ID_HP: \"0/1150\""), 30);
            game.RunUntil(() => game.Top == "PVEResult" && UITouch.FindTopmost("ResultLable") != null, 30);
            Assert.Contains("ResultLable: \"pve.result.defeated\"", Shown());
            FC.DS.DataStore ds = Facade.Instance.dataStoreManager.GetDataStore(GameStateBattle.DataStore_Battle);
            Assert.Equal(0, ds.GetValue<int>("battle.selfSquads.squad_1.HP"));
            Assert.Equal(540, ds.GetValue<int>("battle.selfSquads.squad_3.HP"));
        }
    }
}
