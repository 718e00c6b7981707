using System;
using System.IO;
using System.Linq;
using FC.UI;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild through the sidebar's guild entry (gate, create, join, main, crest,
/// invite, shop, add gold, another guild's info) and the guild summon boss; then the permission,
/// crest, name and shop rules they rest on.
/// </summary>
[Collection("Engine")]
public class GuildTests
{
    /// <summary>
    /// Reply folder for a player with no guild. Runs without it use the default replies, where the
    /// player leads "Iron Wolves".
    /// </summary>
    private static readonly string NoGuild = Path.Combine(AppContext.BaseDirectory, "players", "noguild");

    /// <summary>
    /// Read again on every access, so conditions passed to RunUntil see the screens as they are
    /// after each frame.
    /// </summary>
    private static string Shown
    {
        get { return ScreensManager.Instance.Describe(); }
    }

    /// <summary>Logs in and touches the sidebar's guild entry until the screen shows the text.</summary>
    private static void OpenGuild(GameRun game, string shows)
    {
        game.LogIn();
        // Menu_List[7] is the sidebar's guild entry. Which screen opens depends on the player's
        // replies: the gate for NoGuild, the guild main screen otherwise.
        Touch(game, "Menu_List[7]", shows);
    }

    /// <summary>Touches the node and runs frames until the screens show the text.</summary>
    private static void Touch(GameRun game, string name, string shows)
    {
        game.Click(name);
        // Also waits until "[connecting]" is gone, because a screen can show the text while its
        // request is still pending. Wait(0.1f) then runs three frames at 30 per second so handlers
        // can settle.
        game.RunUntil(() => Shown.Contains(shows) && !Shown.Contains("[connecting]"));
        game.Wait(0.1f);
    }

    private static void Type(string name, string text)
    {
        // A failed type reports UITouch's last report as the assertion message.
        Assert.True(UITouch.Type(UITouch.FindTopmost(name), text), UITouch.lastReport);
    }

    private static string Sent(GameRun game, string id, string field)
    {
        // Takes the last request of that id, so a repeated request is checked by its latest
        // fields. The dictionary indexer throws if the field was not sent.
        ReceivedRequest got = game.server.Requests.LastOrDefault(r => r.Id == id);
        Assert.True(got != null, "the server got no " + id);
        return got.Fields[field];
    }

    private static string Sprite(string name)
    {
        // Action slots are told apart by their atlas sprite name, not by their node name.
        return UITouch.FindTopmost(name).GetComponent<UISpriteAtlas>().spriteName;
    }

    [Fact]
    public void PlayerWithoutAGuildCreatesOneWithANameAJoinTypeAndACrest()
    {
        using (GameRun game = new GameRun(NoGuild))
        {
            OpenGuild(game, "[GuildGate]");
            game.Click("CreateBtn");
            Type("NameTextBg", "Blue_Foxes");
            // Ticking approval clears the "any" box, and the create request then carries type "2".
            game.Click("ApprovalCheckBox");
            Assert.Contains("AnyCheckBox [ ]", Shown);
            Touch(game, "createBtn", "[GuildEditCrest]");
            // The entry at index 1 is sent as crestShapeId "2". Picking it shows a price of 50
            // gems.
            game.Click("ShapeList[1]");
            Assert.Contains("GemNum: \"50\"", Shown);
            Touch(game, "SaveBtn", "[GuildMain]");

            Assert.Equal("Blue_Foxes", Sent(game, "createGuild", "name"));
            Assert.Equal("2", Sent(game, "createGuild", "type"));
            Assert.Equal("2", Sent(game, "editCrest", "crestShapeId"));
            Assert.Contains("mp_TitleValue: \"Leader\"", Shown);
        }
    }

    [Fact]
    public void PlayerWithoutAGuildSearchesAndJoinsOneFromTheList()
    {
        using (GameRun game = new GameRun(NoGuild))
        {
            OpenGuild(game, "[GuildGate]");
            Touch(game, "JoinBtn", "name: \"Red Hawks\"");
            Type("NameTextBg", "Iron");
            // On the join list this button runs the name search. Opening the list sent the first
            // lookupGuild and the search sends the second, so the wait counts to two and Sent then
            // reads the search's "Iron" prefix.
            game.Click("CreateBtn");
            game.RunUntil(() => game.server.Requests.Count(r => r.Id == "lookupGuild") == 2 && !Shown.Contains("[connecting]"));
            Touch(game, "GuildItemList[0]/NormalPal", "Join_label: \"guild.creatorjoin.join\"");
            Touch(game, "JoinBtn", "[GuildMain]");

            Assert.Equal("Iron", Sent(game, "lookupGuild", "prefix"));
            Assert.Equal("501", Sent(game, "join", "guildId"));
            Assert.Contains("mp_TitleValue: \"Member\"", Shown);
        }
    }

    [Fact]
    public void LeaderSeesTheFeedMembersAndLeaderboardAndAnotherGuildsInfo()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "Title_GuildName: \"Iron Wolves\"");
            Assert.Contains("guild.feeds.create", Shown);
            Touch(game, "MembersBtn", "PlayerName: \"Bran\"");
            Touch(game, "LeaderBtn", "name: \"Red Hawks\"");
            // The leaderboard sorts descending at first. Touching lp_asc sends the same request
            // again with sortDesc "false", and Sent reads the latest one.
            Assert.Equal("true", Sent(game, "lookupGuild1", "sortDesc"));
            Touch(game, "lp_asc", "name: \"Red Hawks\"");
            Assert.Equal("false", Sent(game, "lookupGuild1", "sortDesc"));
            // The second row of the leaderboard is guild 502, whose info shows 1 of 20 members.
            Touch(game, "LeaderBoardItemList[1]", "[OtherGuildInfo]");

            Assert.Equal("502", Sent(game, "getOtherGuild", "guildId"));
            Assert.Contains("ID_Member: \"1 / 20\"", Shown);
        }
    }

    [Fact]
    public void LeaderInvitesAPlayerByName()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "MembersBtn", "mmp_inviteBtn");
            Touch(game, "mmp_inviteBtn", "[GuildInvite]");
            Type("NameBg", "Cara");
            game.Click("SendBtn");
            // Only the request is awaited; nothing on the screen is checked after sending.
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "invite"));

            Assert.Equal("Cara", Sent(game, "invite", "name"));
        }
    }

    [Fact]
    public void LeaderAddsGuildGoldForGems()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            game.Click("mp_AddGold");
            Assert.Contains("GemNum: \"100\"", Shown);
            game.Click("AddGoldBtn");
            // Waits for both the return to GuildMain and the gem count to reach zero after the
            // 100-gem purchase.
            game.RunUntil(() => game.Top == "GuildMain" && Shown.Contains("CurGems: \"0\""));

            Assert.Contains(game.server.Requests, r => r.Id == "buyGuildGold");
        }
    }

    [Fact]
    public void GuildShopSellsTheLastCardAndLocksItsButton()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "Menu_List[1]", "[GuildShop]");
            Touch(game, "ShopItemList[0]/BuyItemBtn", "guildMightNum: \"100\"");

            Assert.Equal("1005", Sent(game, "buyGuildShopInitialItem", "itemId"));
            // After the last card is sold, the buy button's UINode has click turned off.
            Assert.False(UITouch.FindTopmost("ShopItemList[0]/BuyItemBtn").GetComponent<UINode>().click);
        }
    }

    [Fact]
    public void GuildShopRefusesSoldOutItemsAndPricesAboveTheMightHeld()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "Menu_List[1]", "[GuildShop]");
            // Item 2 is sold out. Raising item 3's amount by one pushes its price above the might
            // held. Neither touch may send any buyGuildShop request; only the confirm dialog
            // shows.
            game.Click("ShopItemList[2]/BuyItemBtn");
            game.Click("ShopItemList[3]/Amount_Plus_Button");
            game.Click("ShopItemList[3]/BuyItemBtn");
            game.Wait(0.2f);

            Assert.Contains("ConfirmDialoge_Desc: \"guild.guildshop.confirm.buytip\"", Shown);
            Assert.DoesNotContain(game.server.Requests, r => r.Id.StartsWith("buyGuildShop"));
        }
    }

    [Fact]
    public void MemberActionsFollowTheRankOfThePlayer()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Assert.Contains("mp_editCrestBtn", Shown);
            Touch(game, "MembersBtn", "PlayerName: \"Bran\"");
            game.Click("GuildMemberList[1]");

            Assert.Equal("kick", Sprite("mem_action0"));
            Assert.Equal("promote", Sprite("mem_action2"));
            Assert.DoesNotContain("actionBar_item5", Shown);
        }
        // Swaps the player's memberType in the guild reply. The second run then lacks the leader's
        // crest, announcement and invite buttons, and its first action slot becomes player info.
        string member = GameRun.RepliesWith("getGuild.json", "\"memberType\": 1", "\"memberType\": 4");
        using (GameRun game = new GameRun(member))
        {
            OpenGuild(game, "[GuildMain]");
            Assert.DoesNotContain("mp_editCrestBtn", Shown);
            Assert.DoesNotContain("editAnnoBtn", Shown);
            Touch(game, "MembersBtn", "PlayerName: \"Bran\"");
            game.Click("GuildMemberList[1]");

            Assert.DoesNotContain("mmp_inviteBtn", Shown);
            Assert.Equal("PlayerInfo", Sprite("mem_action0"));
            Assert.DoesNotContain("actionBar_item3", Shown);
        }
    }

    [Fact]
    public void CrestPartsCostGemsOnlyWhenPremiumAndNotOwnedAndAreRefusedBeyondTheGemsHeld()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "mp_editCrestBtn", "[GuildEditCrest]");
            // The emblem list fills a moment after the crest screen shows, so the test waits for
            // its entry.
            game.RunUntil(() => UITouch.FindTopmost("EmblemList[1]") != null);
            game.Click("EmblemList[1]");
            game.Click("ShapeList[1]");
            // An emblem and a shape together cost 200 gems. Saving is refused with the edit tip
            // and no editCrest is sent.
            Assert.Contains("GemNum: \"200\"", Shown);
            game.Click("SaveBtn");

            Assert.Contains("ConfirmDialoge_Desc: \"guild.editcrest.edittip\"", Shown);
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "editCrest");
        }
    }

    [Fact]
    public void ACrestWithOnlyANewColourIsSaved()
    {
        // The reply's base colour is 2. Choosing list entry 0 makes the crest differ only in
        // colour, and it is sent as "1".
        using (GameRun game = new GameRun(GameRun.RepliesWith("getGuild.json", "\"crestBaseColor\": 1", "\"crestBaseColor\": 2")))
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "mp_editCrestBtn", "[GuildEditCrest]");
            game.Click("BaseColorEdit");
            game.RunUntil(() => UITouch.FindTopmost("baseColorList[0]") != null);
            game.Click("baseColorList[0]");
            game.Click("SaveBtn");

            // Five-second limit in place of the default twenty.
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "editCrest"), 5);
            Assert.Equal("1", Sent(game, "editCrest", "crestBaseColor"));
        }
    }

    [Fact]
    public void ARandomCrestTakesTheIdsOfEntriesInEachList()
    {
        // The old text, with its newline and indentation, must match the reply file exactly.
        // string.Replace leaves the file unchanged when it does not match, and the run would then
        // use the default crest.
        string owned = GameRun.RepliesWith("getGuild.json", "\"crestEmblem\": 1,\n          \"crestComponets\": {\"1\": [2]}",
            "\"crestEmblem\": 3,\n          \"crestComponets\": {\"1\": [2], \"3\": [2]}");
        using (GameRun game = new GameRun(owned))
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "mp_editCrestBtn", "[GuildEditCrest]");
            game.Click("RandomBtn");
            game.Click("SaveBtn");

            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "editCrest"), 5);
            // With emblems 1 and 3 owned, the random crest's ids are asserted as these exact
            // values.
            Assert.Equal("1", Sent(game, "editCrest", "crestStyleId"));
            Assert.Equal("2", Sent(game, "editCrest", "crestPrimaryColor"));
        }
    }

    [Fact]
    public void GuildNamesShorterThanThreeOrLongerThanSixteenAreRefused()
    {
        using (GameRun game = new GameRun(NoGuild))
        {
            OpenGuild(game, "[GuildGate]");
            game.Click("CreateBtn");
            // "ab" has 2 characters and "Seventeen_letters" has 17, one outside each bound.
            // ButtonOK closes each refusal before the next try.
            foreach (string name in new[] { "ab", "Seventeen_letters" })
            {
                Type("NameTextBg", name);
                game.Click("createBtn");
                Assert.Contains("ConfirmDialoge_Desc: \"guild.create.guildnamedesc\"", Shown);
                game.Click("ButtonOK");
            }
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "createGuild");
        }
    }

    [Fact]
    public void LeaderSummonsASleepingGuildBossSeesTheDamageRanksAndStartsTheFight()
    {
        using (GameRun game = new GameRun())
        {
            OpenGuild(game, "[GuildMain]");
            Touch(game, "Menu_List[0]", "BossName: \"boss.name.12\"");
            Touch(game, "BossList[1]", "BattleTip: \"sidebar.chrome.summon\"");
            Touch(game, "BattleButton", "DetailButton");
            // The first BattleButton summons boss 12. The second press after the refresh shows the
            // detail again.
            Assert.Equal("12", Sent(game, "unleashBoss", "bossId"));
            Touch(game, "DetailButton", "[GuildSummonBattleDetail]");
            Assert.Contains("Myself", Shown);
            Assert.Contains("Damage: \"840\"", Shown);
            // Closing the ranks refreshes the bosses; the stand-in's canned list has this one asleep again.
            Touch(game, "CloseButton", "BattleTip: \"sidebar.chrome.summon\"");
            Touch(game, "BattleButton", "DetailButton");
            // This press starts the fight, which asks for the VS info of battle 302 in guild 501.
            game.Click("BattleButton");
            game.RunUntil(() => game.server.Requests.Any(r => r.Id == "getVSInfo"));

            Assert.Equal("302", Sent(game, "getVSInfo", "guildBattleId"));
            Assert.Equal("501", Sent(game, "getVSInfo", "guildId"));
        }
    }
}
