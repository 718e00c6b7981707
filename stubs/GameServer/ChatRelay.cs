// Stand-in for the game's chat server (the real one is not rebuilt): a relay on 127.0.0.1 that speaks
// ChatSocket's frames: int32 type, int32 body length (both big-endian), then
// the UTF-8 body. It acknowledges a login (type 10, body {}), takes info updates (15) and ticks (60),
// relays a group message (20) to the group's other members and a whisper (30) to its user, each as a
// RecvContent {msg, group, ts, userInfo}, and prints what it gets ([chat] ...) like the HTTP side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>One frame the relay got: its type, the sender's user id (empty before login) and its body.</summary>
    public sealed record ChatFrame(int Type, string UserId, string Body);

    /// <summary>
    /// The chat relay, usable in-process by tests: <c>var r = new ChatRelay(); r.Start(0); ... r.Received ...; r.Stop();</c>
    /// </summary>
    public sealed class ChatRelay : TcpStandIn
    {
        public const int Login = 10;
        public const int UpdateInfo = 15;
        public const int MsgGlobal = 20;
        public const int MsgWhisper = 30;
        public const int Tick = 60;

        /// <summary>One connected client: who it logged in as and the groups it is in.</summary>
        sealed class Member
        {
            public readonly Stream Stream;
            public string UserId = "";
            public JsonNode? UserInfo;
            public string[] Groups = Array.Empty<string>();

            public Member(Stream stream)
            {
                Stream = stream;
            }
        }

        readonly List<Member> members = new();
        readonly List<ChatFrame> received = new();
        long lastTs;

        /// <summary>Its log lines (Log) are the frames it gets; its connections send at once.</summary>
        public ChatRelay() : base("[chat]", true)
        {
        }

        /// <summary>The frames received so far, oldest first.</summary>
        public IReadOnlyList<ChatFrame> Received
        {
            get { lock (received) return received.ToArray(); }
        }

        /// <summary>Starts listening on 127.0.0.1:port (0: a free port, see Port); returns the port.</summary>
        public int Start(int port) => Listen(port);

        /// <summary>Closes every client connection (the listener stays), as a chat server that lost them would.</summary>
        public void DropAll() => CloseClients();

        /// <summary>The bytes of one frame: type, body length, body.</summary>
        public static byte[] EncodeFrame(int type, string body)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] frame = new byte[8 + content.Length];
            WriteInt(frame, 0, type);
            WriteInt(frame, 4, content.Length);
            content.CopyTo(frame, 8);
            return frame;
        }

        /// <summary>Reads one whole frame (however the bytes arrive), or null at the end of the stream.</summary>
        public static async Task<(int Type, string Body)?> ReadFrame(Stream stream, CancellationToken token = default)
        {
            byte[] head = new byte[8];
            int got = 0;
            while (got < head.Length)
            {
                int n = await stream.ReadAsync(head.AsMemory(got), token);
                if (n == 0)
                {
                    if (got == 0) return null;
                    throw new EndOfStreamException("connection closed in a frame head");
                }
                got += n;
            }
            int length = ReadInt(head, 4);
            if (length < 0) throw new IOException("negative body length " + length);
            byte[] body = new byte[length];
            await stream.ReadExactlyAsync(body, token);
            return (ReadInt(head, 0), Encoding.UTF8.GetString(body));
        }

        /// <summary>Takes the frames of one client until it closes.</summary>
        protected override Task Serve(TcpClient client, CancellationToken token)
        {
            var member = new Member(client.GetStream());
            lock (members) members.Add(member);
            return ServeUntilClosed(client, async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    var frame = await ReadFrame(member.Stream, token);
                    if (frame == null) break;
                    Take(member, frame.Value.Type, frame.Value.Body);
                }
            }, () =>
            {
                lock (members) members.Remove(member);
                if (member.UserId.Length > 0) Write($"[chat] closed {member.UserId}");
            });
        }

        void Take(Member from, int type, string body)
        {
            lock (received) received.Add(new ChatFrame(type, from.UserId, body));
            switch (type)
            {
                case Login:
                case UpdateInfo:
                    JsonNode? data = Parse(body);
                    lock (members)
                    {
                        from.UserInfo = data?["userInfo"]?.DeepClone();
                        from.UserId = Text(from.UserInfo, "userId");
                        from.Groups = Text(data, "groups").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    }
                    Write($"[chat] {(type == Login ? "login" : "update")} {from.UserId} {Text(from.UserInfo, "userName")} groups={string.Join(",", from.Groups)}");
                    if (type == Login) Send(from, Login, "{}");
                    break;
                case MsgGlobal:
                {
                    JsonNode? msg = Parse(body);
                    string group = Text(msg, "group");
                    Member[] to;
                    lock (members) to = members.Where(m => m != from && m.Groups.Contains(group)).ToArray();
                    Write($"[chat] group {group} from={from.UserId} msg={Text(msg, "msg")} to={Names(to)}");
                    string recv = Recv(from, Text(msg, "msg"), group);
                    foreach (Member m in to) Send(m, MsgGlobal, recv);
                    break;
                }
                case MsgWhisper:
                {
                    JsonNode? msg = Parse(body);
                    string target = Text(msg, "targetId");
                    Member[] to;
                    lock (members) to = members.Where(m => m != from && m.UserId.Length > 0 && m.UserId == target).ToArray();
                    Write($"[chat] whisper from={from.UserId} targetId={target} msg={Text(msg, "msg")} to={Names(to)}");
                    string recv = Recv(from, Text(msg, "msg"), null);
                    foreach (Member m in to) Send(m, MsgWhisper, recv);
                    break;
                }
                case Tick:
                    Write($"[chat] tick {from.UserId}");
                    break;
                default:
                    Write($"[chat] warning: frame type {type} from {from.UserId} ignored: {body}");
                    break;
            }
        }

        /// <summary>The RecvContent a member gets: the message, its group (none for a whisper), the time and the sender.</summary>
        string Recv(Member from, string msg, string? group)
        {
            long ts = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Interlocked.Read(ref lastTs));
            Interlocked.Exchange(ref lastTs, ts);
            var recv = new JsonObject { ["msg"] = msg };
            if (group != null) recv["group"] = group;
            recv["ts"] = ts;
            lock (members) recv["userInfo"] = from.UserInfo?.DeepClone();
            return recv.ToJsonString();
        }

        void Send(Member to, int type, string body)
        {
            byte[] frame = EncodeFrame(type, body);
            try
            {
                lock (to) to.Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // That client is gone; its reader ends it.
            }
        }

        static string Names(Member[] to) => to.Length == 0 ? "(nobody)" : string.Join(",", to.Select(m => m.UserId));

        static JsonNode? Parse(string body)
        {
            try
            {
                return JsonNode.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static string Text(JsonNode? node, string key)
        {
            JsonNode? value = node is JsonObject o ? o[key] : null;
            return value is JsonValue v && v.TryGetValue(out string? s) ? s ?? "" : value?.ToJsonString() ?? "";
        }

        static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static int ReadInt(byte[] buffer, int offset) =>
            (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
    }
}
