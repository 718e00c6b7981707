/*
 * Walks a logged-in game along two routes to a player profile. Every touch uses Tap, so it waits
 * until nothing covers the target. The first route goes from the guild members list: it toggles a
 * block through the chat manager, then writes a mail whose fields are checked in the server's
 * request log. The second route goes from the city event ranking to the player's own profile and
 * its world change list. There the test checks which worlds lead to a changeLoginServer request
 * and which only show a refusal.
 */
using System.Linq;
using FC.UI;
using Xunit;
using static JobSteps;

/// <summary>
/// A player's profile from the guild member list (block, unblock, write a mail) and the
/// player's own profile from the city event ranking (change world).
/// </summary>
[Collection("Engine")]
public class PlayerInfoTests
{
    [Fact]
    public void AGuildMembersProfileBlocksAndUnblocksThemAndWritesThemAMail()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            Tap(game, "Menu_List[7]");
            game.RunUntil(() => game.Top == "GuildMain");
            Tap(game, "MembersBtn");
            game.RunUntil(() => Shows("PlayerName: \"Bran\""));
            // The member row is tapped first, then its first action button leads to the profile.
            Tap(game, "GuildMemberList[1]");
            Tap(game, "action1_Btn");
            game.RunUntil(() => game.Top == "playerInfo");
            Assert.True(Shows("PalyerInfo_Name: \"Bran\""));

            // The same BLOCK button toggles. The first tap blocks the member's id, and the second
            // unblocks it. Each tap shows a dialog that must be closed with OK before the next tap
            // can land.
            Tap(game, "BLOCK");
            game.RunUntil(() => Shows("\"chat.blockuser\""));
            Assert.True(ChatMgr.Instance.IsUserIgnored("10002"));
            Tap(game, "ButtonOK");
            Tap(game, "BLOCK");
            game.RunUntil(() => Shows("\"chat.unblockuser\""));
            Assert.False(ChatMgr.Instance.IsUserIgnored("10002"));
            Tap(game, "ButtonOK");

            Tap(game, "MAIL");
            game.RunUntil(() => game.Top == "newMessage");
            Assert.True(Shows("ToInput: \"Bran\""));
            // Types straight into the body field found by name. The recipient field was already
            // filled from the profile.
            UITouch.Type(UITouch.FindTopmost("BodyInput"), "See you at the boss.");
            Tap(game, "SendBtn");
            game.RunUntil(() => Shows("\"mail.send.success\""));
            // The log keeps every request of the run, so the newest sendMail is the one this mail
            // sent.
            GameServer.ReceivedRequest mail = game.server.Requests.Last(r => r.Id == "sendMail");
            Assert.Equal("Bran", mail.Fields["toName"]);
            Assert.Equal("See you at the boss.", mail.Fields["body"]);
        }
    }

    [Fact]
    public void ChangingToAWorldWithoutACharacterAsksTheServerAndRestartsTheGame()
    {
        using (GameRun game = new GameRun())
        {
            OpenWorldChange(game);
            Assert.True(Shows("WorldNameValue: \"world.name.2\""));

            // List index 1 stands for world 2. Confirming sends desiredWorld 2 and returns the
            // game to server selection.
            Tap(game, "ItemList[1]");
            game.RunUntil(() => Shows("\"You have no character on world.name.2. Start one there?\""));
            Tap(game, "ButtonOK");
            game.RunUntil(() => game.Top == "selectserver");
            Assert.Equal("2", game.server.Requests.Last(r => r.Id == "changeLoginServer").Fields["desiredWorld"]);
        }
    }

    [Fact]
    public void TheCurrentWorldAMaintainedWorldAndASuspendedOneWithoutACharacterAreRefused()
    {
        using (GameRun game = new GameRun())
        {
            OpenWorldChange(game);
            string[] refusals = { "serverlist.warning1", "world.name.3 cannot be entered now.", "world.name.4 takes no new players." };
            // Matched by index with the messages above: list item 0 is the current world, item 2 a
            // world under maintenance, and item 3 a suspended world with no character.
            int[] worlds = { 0, 2, 3 };
            for (int i = 0; i < worlds.Length; i++)
            {
                Tap(game, "ItemList[" + worlds[i] + "]");
                game.RunUntil(() => Shows("ConfirmDialoge_Desc: \"" + refusals[i] + "\""));
                // A refusal offers only OK, so there is no path on to the change.
                Assert.False(Shows("ButtonCancel"));
                Tap(game, "ButtonOK");
                game.RunUntil(() => game.Top == "WorldChange");
            }
            // No refused choice reaches the server.
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "changeLoginServer");
        }
    }

    /// <summary>Home, quest map, the city event's ranking, the player's own row, world change.</summary>
    private static void OpenWorldChange(GameRun game)
    {
        game.LogIn();
        Tap(game, "Menu_List[1]");
        game.RunUntil(() => game.Top == "questmain" && Shows("city_item_label: \"Wolf Hunt\""));
        // The second city's touch area opens the city event, whose sidebar gains a ranking entry.
        Tap(game, "questCities[1]/response_area");
        game.RunUntil(() => Shows("\"sidebar.cityevent.rank\""));
        Tap(game, "Menu_List[0]");
        game.RunUntil(() => game.Top == "cityevent_rankdialog" && Shows("PlayerName: \"Aria\""));
        // The player's own row opens their own profile, which has the world change button.
        Tap(game, "MyRef/VewPlayer");
        game.RunUntil(() => game.Top == "playerInfo");
        Assert.True(Shows("PlayerInfo_Realm: \"world.name.1\""));
        Tap(game, "worldChangeBtn");
        game.RunUntil(() => game.Top == "WorldChange" && Shows("WorldChangeItem"));
        game.Wait(0.1f);
    }
}
