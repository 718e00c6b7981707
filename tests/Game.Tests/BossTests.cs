using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The boss list the quest map opens, its damage ranking and the boss entrance effect
/// (the fight itself starts with getVSInfo and belongs to the battle's tests).
/// </summary>
[Collection("Engine")]
public class BossTests
{
    /// <summary>The boss list from the quest map's sidebar, once its own getBossList reply is in.</summary>
    private static void OpenBossList(GameRun game)
    {
        // The old contents are kept as an object, so the `!=` below compares references. The wait
        // ends only when the store holds a new object, meaning the reply to this click has been
        // written.
        object before = QuestTests.Contents("normalBossList");
        game.Click("Menu_List[1]");
        // The top state alone is not enough, because "bosslist" can be on top before its reply
        // fills the list.
        game.RunUntil(() => game.Top == "bosslist" && QuestTests.Contents("normalBossList") != before);
        Assert.Contains("boss_bossname: \"boss.name.1\"", QuestTests.Shown());
    }

    [Fact]
    public void TheQuestMapOpensTheBossListWithItsDamageRanking()
    {
        using (GameRun game = QuestTests.OpenCity(0))
        {
            Assert.Contains("Menu_Desc: \"sidebar.quest.boss\"", QuestTests.Shown());
            OpenBossList(game);
            Assert.Contains("boss_time: \"Undying\"", QuestTests.Shown());

            // The detail button opens the damage ranking, which sends its own questBossRankList
            // request.
            game.Click("bossdetail");
            game.RunUntil(() => game.Top == "bossdamagerank");
            // A few more frames let the ranking reply reach the screen before its labels are read.
            game.Wait(0.1f);
            // The ranking request must name the battle of the boss in the list. That boss's
            // battleId is 201, the same id the battle request carries in the next test.
            Assert.Equal("201", game.server.Requests.Last(r => r.Id == "questBossRankList").Fields["battleId"]);
            Assert.Contains("FinderValue: \"Bran\"", QuestTests.Shown());
            Assert.Contains("DamageValue: \"340\"", QuestTests.Shown());
        }
    }

    [Fact]
    public void ABossBattleFromTheListStartsAfterTheEntranceEffect()
    {
        using (GameRun game = QuestTests.OpenCity(0))
        {
            OpenBossList(game);
            game.Click("boss_battle");

            // While the entrance effect is on top, the battle must not have been requested yet.
            game.RunUntil(() => game.Top == "bossappeareffect");
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "getVSInfo");
            // The effect shows its message first, and only after that is getVSInfo sent.
            game.RunUntil(() => QuestTests.Shown().Contains("qe_message_text: \"quest.bossappear.normal\""));
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "getVSInfo"));
            Assert.Equal("201", game.server.Requests.Last(r => r.Id == "getVSInfo").Fields["battleId"]);
        }
    }

    [Fact]
    public void ACityBossCountsForTheCityBossListOnly()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            // The reply holds one boss of DefineType "city". It should set the city flag and leave
            // the normal flag false.
            JToken bosses = JObject.Parse("{\"bossList\": [{\"DefineType\": \"city\", \"bossId\": 1, \"battleId\": 201}]}");
            FC.Facade.Instance.stateManager.GetState("bosslist").OnNetEvent("getBossList", bosses);

            Assert.True(BossListState.hasCityBoss);
            Assert.False(BossListState.hasNormalBoss);
        }
    }
}
