/*
 * A ChatRelay runs in this process on a free port. The game talks to it through GameRun, with the
 * login reply's chat port pointed at the relay, and Peer talks to it as a raw socket that writes
 * and reads relay frames. relay.Received records every frame the relay got, so Logins counts login
 * frames to tell when a client has connected or reconnected. The nested using blocks dispose peers
 * and the game before the relay they are connected to.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using FC.UI;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Chat over the chat relay, the chat socket test harness, and the relay's
/// frame rules.
/// </summary>
[Collection("Engine")]
public class ChatTests
{
    /// <summary>A second chat client: a plain socket speaking the frames.</summary>
    private sealed class Peer : IDisposable
    {
        private readonly TcpClient client;

        /// <summary>Connects and logs in; with split, the login frame goes in two writes cut there.</summary>
        public Peer(ChatRelay relay, string uid, string name, string groups, int split = 0)
        {
            // Peers always connect over loopback to the port the relay chose.
            client = new TcpClient("127.0.0.1", relay.Port);
            // The groups are a comma-separated list, for example "W_1,G_501" for one world and one
            // guild channel.
            byte[] login = ChatRelay.EncodeFrame(ChatRelay.Login, "{\"token\":\"t\",\"groups\":\"" + groups + "\",\"userInfo\":{\"userId\":\"" + uid + "\",\"userName\":\"" + name + "\",\"avatar\":\"1002\"}}");
            // With split 0 the first write is empty and there is no pause. With a split, the 50 ms
            // pause between the two writes lets the relay see the login as two reads.
            Write(login.Take(split).ToArray());
            Thread.Sleep(split > 0 ? 50 : 0);
            Write(login.Skip(split).ToArray());
            // The constructor returns only after the relay has answered with a Login frame, so
            // later sends come after a finished login.
            Assert.Equal(ChatRelay.Login, Read().Item1);
        }

        public void Send(int type, string body)
        {
            Write(ChatRelay.EncodeFrame(type, body));
        }

        public void Write(byte[] bytes)
        {
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>The next frame: type and body as JSON.</summary>
        public Tuple<int, JObject> Read()
        {
            // The 5-second token limits how long a read can block. The read is awaited
            // synchronously, and an empty result means the stream ended.
            var frame = ChatRelay.ReadFrame(client.GetStream(), new CancellationTokenSource(5000).Token).GetAwaiter().GetResult();
            Assert.True(frame.HasValue, "the relay closed the connection");
            return Tuple.Create(frame.Value.Type, JObject.Parse(frame.Value.Body));
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    /// <summary>A relay on a free port that writes no log.</summary>
    private static ChatRelay QuietRelay()
    {
        ChatRelay relay = new ChatRelay();
        // TextWriter.Null throws away everything written to it.
        relay.Log = TextWriter.Null;
        // Port 0 lets the system pick a free port, which is then read back from relay.Port.
        relay.Start(0);
        return relay;
    }

    /// <summary>The default player with the login reply's chat port set to the relay's, logged in at the game and the relay.</summary>
    private static GameRun ChatGame(ChatRelay relay)
    {
        // Only login.json is changed: its chat port 8081 becomes the relay's port, and every other
        // reply stays the default one.
        GameRun game = new GameRun(GameRun.RepliesWith("login.json", "\"port\": 8081", "\"port\": " + relay.Port));
        game.LogIn();
        // The game's chat login is the first login the relay sees, because peers are created after
        // this returns.
        game.RunUntil(() => Logins(relay) == 1);
        return game;
    }

    private static string Screen()
    {
        return ScreensManager.Instance.Describe();
    }

    /// <summary>Types the text into the chat input and sends it once the chat's one-second pause has passed.</summary>
    private static void Say(GameRun game, string text)
    {
        // Now is an int, so waiting for now + 1 could end just after the next tick. Waiting for
        // now + 2 leaves at least one full step between sends: read 100 just before it turns 101,
        // and the wait ends at 102.
        int now = FC.Time.Now;
        game.RunUntil(() => FC.Time.Now >= now + 2);
        // Type returns false when it cannot type into the input; UITouch.lastReport then explains
        // why.
        Assert.True(UITouch.Type(UITouch.FindTopmost("InputPanel"), text), UITouch.lastReport);
        game.Click("SendBtn");
    }

    /// <summary>The text written so far, read under the lock its writers take.</summary>
    private static string Shown(object gate, StringWriter text)
    {
        lock (gate)
        {
            return text.ToString();
        }
    }

    private static int Logins(ChatRelay relay)
    {
        // Logins counts every login, from the game and from peers alike, so the counts in the
        // tests include the peers already logged in.
        return relay.Received.Count(f => f.Type == ChatRelay.Login);
    }

    [Fact]
    public void TheChatBarOpensAChatThatSendsToWorldAndGuildShowsOthersAndHidesABlockedPlayer()
    {
        using (ChatRelay relay = QuietRelay())
        {
            using (GameRun game = ChatGame(relay))
            {
                // Bran is in the world channel and guild G_501, and Cid is only in the world
                // channel. Bran is what sees the guild message.
                using (Peer bran = new Peer(relay, "10002", "Bran", "W_1,G_501"))
                using (Peer cid = new Peer(relay, "10003", "Cid", "W_1"))
                {
                    game.Click("ChatBtn");
                    Say(game, "hello world");
                    // The relay forwards the game's message to Bran on the world group and adds
                    // the sender's userInfo, with the name Aria.
                    Tuple<int, JObject> got = bran.Read();
                    Assert.Equal(ChatRelay.MsgGlobal, got.Item1);
                    Assert.Equal("W_1", (string)got.Item2["group"]);
                    Assert.Equal("hello world", (string)got.Item2["msg"]);
                    Assert.Equal("Aria", (string)got.Item2["userInfo"]["userName"]);

                    // A peer's frame carries no userInfo. The relay adds it from that peer's login
                    // before passing the frame on.
                    bran.Send(ChatRelay.MsgGlobal, "{\"msg\":\"hi Aria\",\"group\":\"W_1\"}");
                    game.RunUntil(() => Screen().Contains("ChatContent: \"hi Aria\""));

                    // After switching to the guild channel, the next message goes to G_501. The
                    // guild tab does not show the world line "hi Aria".
                    game.Click("AllianceBtn");
                    Say(game, "hello guild");
                    got = bran.Read();
                    Assert.Equal("G_501", (string)got.Item2["group"]);
                    Assert.Contains("ChatContent: \"hello guild\"", Screen());
                    Assert.DoesNotContain("hi Aria", Screen());

                    // Bran's line in the world channel opens his profile, which blocks him.
                    game.Click("GlobalBtn");
                    // Bran's "hi Aria" is the second line of the world channel, after the player's
                    // own "hello world". Its icon opens his profile.
                    game.Click("ChatMessageList[1]/PlayerIconClick", "playerInfo");
                    game.Wait(0.5f);
                    game.Click("BLOCK");
                    game.Click("ButtonOK");
                    // This returns to home, so the later messages arrive while chat is closed and
                    // are checked when it is reopened.
                    game.Click("Menu_List[0]", "chrome");
                    bran.Send(ChatRelay.MsgGlobal, "{\"msg\":\"still there?\",\"group\":\"W_1\"}");
                    // Cid's line marks that the messages sent after the block have reached the
                    // screen, which is when Bran's hidden line can be checked.
                    cid.Send(ChatRelay.MsgGlobal, "{\"msg\":\"from Cid\",\"group\":\"W_1\"}");
                    game.RunUntil(() => Screen().Contains("ChatContent: \"from Cid\""));
                    Assert.DoesNotContain("still there?", Screen());
                }
            }
        }
    }

    [Fact]
    public void ADroppedChatShowsTheConnectTipAndReconnectsThirtySecondsLaterAfterAShortConnection()
    {
        using (ChatRelay relay = QuietRelay())
        {
            using (GameRun game = ChatGame(relay))
            {
                // DropAll closes the game's connection from the relay side, and the chat input
                // shows the connect tip.
                relay.DropAll();
                game.RunUntil(() => Screen().Contains("ChatValueLabel: \"chat.input.connect_tip\""));

                // After 29 seconds of frames there is still only one login. By 30.5 seconds the
                // game has logged in again, and the input shows the limit tip.
                game.Wait(29);
                Assert.Equal(1, Logins(relay));
                game.Wait(1.5f);
                game.RunUntil(() => Logins(relay) == 2);
                game.RunUntil(() => Screen().Contains("ChatValueLabel: \"chat.input.limit_tip\""));
            }
        }
    }

    [Fact]
    public void ChatUiConnectsToTheRelayItIsPointedAtSendsToItsGroupAndAUserAndShowsWhatItReceives()
    {
        using (ChatRelay relay = new ChatRelay())
        {
            StringWriter relayLog = new StringWriter();
            relay.Log = relayLog;
            relay.Start(0);
            // Console output is redirected into a synchronized writer, which captures the lines
            // ChatUI prints with "[GUI]". The finally block restores the old Console.Out even when
            // an assert fails.
            TextWriter console = Console.Out;
            StringWriter text = new StringWriter();
            TextWriter screen = TextWriter.Synchronized(text);
            Console.SetOut(screen);
            try
            {
                // The host's "--scene ChatUI --set host=127.0.0.1 --set port=<relay> --set UID=20001 ...".
                using (GameRun game = new GameRun(() =>
                {
                    // The scene has only a ChatUI, set up as the host's command line would set it.
                    // Its TUID is Aria's uid, so the whisper goes to her.
                    ChatUI ui = new GameObject("ChatUI").AddComponent<ChatUI>();
                    ui.host = "127.0.0.1";
                    ui.port = relay.Port;
                    ui.UID = "20001";
                    ui.UName = "Tester";
                    ui.TUID = "10001";
                }))
                using (Peer aria = new Peer(relay, "10001", "Aria", "W_1"))
                {
                    // The test lets a few frames run so the ChatUI draws its buttons before
                    // Connect is touched.
                    game.Wait(0.1f);
                    game.Click("Connect");
                    // Two logins means Aria's and then the ChatUI's, since Aria logged in when she
                    // was created.
                    game.RunUntil(() => Logins(relay) == 2);
                    game.Click("T_Send1");
                    Tuple<int, JObject> got = aria.Read();
                    Assert.Equal(ChatRelay.MsgGlobal, got.Item1);
                    // The ChatUI's group button sends a message beginning "Group Message:", which
                    // the relay forwards on the world channel with the name Tester.
                    Assert.StartsWith("Group Message:", (string)got.Item2["msg"]);
                    Assert.Equal("Tester", (string)got.Item2["userInfo"]["userName"]);

                    game.Click("T_Send2");
                    got = aria.Read();
                    Assert.Equal(ChatRelay.MsgWhisper, got.Item1);
                    Assert.StartsWith("Whisper Message:", (string)got.Item2["msg"]);

                    aria.Send(ChatRelay.MsgGlobal, "{\"msg\":\"hi tester\",\"group\":\"W_1\"}");
                    // The synchronized writer serves as the lock gate for reading what has been
                    // captured so far.
                    game.RunUntil(() => Shown(screen, text).Contains("[GUI] {\"userInfo\":{\"userId\":\"10001\",\"userName\":\"Aria\""));
                    game.Click("T_Close");
                    // The relay log is its own gate. Closing the ChatUI makes the relay log the
                    // close of uid 20001.
                    game.RunUntil(() => Shown(relayLog, relayLog).Contains("[chat] closed 20001"));
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }

    [Fact]
    public void TheRelayTakesAFrameSplitOverTwoReadsAndSeveralFramesInOneRead()
    {
        using (ChatRelay relay = QuietRelay())
        {
            using (Peer aria = new Peer(relay, "10001", "Aria", "W_1"))
            using (Peer bran = new Peer(relay, "10002", "Bran", "W_1", 13))
            {
                // Both frames go out in one write: a world message and a whisper to Aria's uid
                // 10001. The relay must split them and forward both in order.
                bran.Write(ChatRelay.EncodeFrame(ChatRelay.MsgGlobal, "{\"msg\":\"one\",\"group\":\"W_1\"}")
                    .Concat(ChatRelay.EncodeFrame(ChatRelay.MsgWhisper, "{\"msg\":\"two\",\"targetId\":\"10001\"}")).ToArray());

                Tuple<int, JObject> first = aria.Read();
                Tuple<int, JObject> second = aria.Read();
                Assert.Equal(ChatRelay.MsgGlobal, first.Item1);
                Assert.Equal("one", (string)first.Item2["msg"]);
                Assert.Equal("Bran", (string)first.Item2["userInfo"]["userName"]);
                Assert.Equal(ChatRelay.MsgWhisper, second.Item1);
                Assert.Equal("two", (string)second.Item2["msg"]);
            }
        }
    }

    [Fact]
    public void TheChatSocketTicksEveryTickTimeAndStaysLoggedInAtTheRelay()
    {
        using (ChatRelay relay = QuietRelay())
        {
            ChatSocket socket = new ChatSocket();
            // The loader is empty, so the engine's frames drive only the ChatSocket created above
            // and no game scene.
            using (GameRun game = new GameRun(() => { }))
            using (Peer bran = new Peer(relay, "10002", "Bran", "W_1"))
            {
                socket.LoginString = "{\"token\":\"t\",\"groups\":\"W_1\",\"userInfo\":{\"userId\":\"10001\",\"userName\":\"Aria\",\"avatar\":\"1001\"}}";
                socket.host = "127.0.0.1";
                socket.port = relay.Port;
                // With TICK_TIME at 15, no tick has arrived by 14.5 seconds, and one has arrived
                // shortly after 15.5.
                socket.TICK_TIME = 15;
                socket.Connect();
                game.RunUntil(() => socket.IsLogIn);

                game.Wait(14.5f);
                Assert.DoesNotContain(relay.Received, f => f.Type == ChatRelay.Tick);
                game.Wait(1f);
                game.RunUntil(() => relay.Received.Any(f => f.Type == ChatRelay.Tick));
                // The tick body is compared literally.
                Assert.Equal("...---...", relay.Received.Last(f => f.Type == ChatRelay.Tick).Body);

                // A message after the tick is still delivered and counted for W_1, and the socket
                // stays logged in.
                bran.Send(ChatRelay.MsgGlobal, "{\"msg\":\"after the tick\",\"group\":\"W_1\"}");
                game.RunUntil(() => socket.GetMsgCount("W_1") == 1);
                Assert.True(socket.IsLogIn);
                // The socket is closed inside the using block, while the relay it is connected to
                // still runs.
                socket.Close();
            }
        }
    }
}
