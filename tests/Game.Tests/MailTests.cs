/*
 * Logs in, opens the mail box from the ninth sidebar entry, opens the first mail, then replies to
 * it. Each step is checked against the screen dump.
 */
using Xunit;
using static JobSteps;

/// <summary>
/// The mail box from the sidebar.
/// </summary>
[Collection("Engine")]
public class MailTests
{
    [Fact]
    public void TheSidebarOpensTheMailBoxAMailReadsInFullAndAReplyGoesToItsSender()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            Tap(game, "Menu_List[8]");
            // The wait holds until the mail's subject is listed, not just until the mail screen is
            // on top, so the tap that follows finds a row.
            game.RunUntil(() => game.Top == "mail" && Shows("Subject: \"Guild boss\""));
            Assert.False(Shows("MailDetail"));

            Tap(game, "MailList[0]");
            Assert.True(Shows("DetailBody: \"The guild boss is up, join the fight tonight.\""));
            Tap(game, "ReplyBtn");
            game.RunUntil(() => game.Top == "newMessage");
            Assert.True(Shows("ToInput: \"Bran\""));
        }
    }
}
