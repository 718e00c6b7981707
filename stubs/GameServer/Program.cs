// Stand-in for the game's server (the real server is not rebuilt): the console program.
//   GameServer <httpPort=8080> [<chatPort>] [--replies <dir>]...
// It serves the HTTP side (HttpStandIn) on 127.0.0.1:<httpPort>; port 0 picks a free port, printed at
// start. Reply folders given with --replies are searched before the default folder next to the
// program, so a run can choose another player. With <chatPort> it also runs the chat relay (ChatRelay)
// on 127.0.0.1:<chatPort>; the login reply tells the client 8081.
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int? httpPort = null;
            int? chatPort = null;
            var replyDirs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--replies" && i + 1 < args.Length)
                    replyDirs.Add(args[++i]);
                else if (int.TryParse(args[i], out int port) && port >= 0 && port <= 65535 && httpPort == null)
                    httpPort = port;
                else if (int.TryParse(args[i], out port) && port >= 0 && port <= 65535 && chatPort == null)
                    chatPort = port;
                else
                {
                    Console.Error.WriteLine("usage: GameServer [<httpPort>=8080] [<chatPort>] [--replies <dir>]...");
                    return 2;
                }
            }

            using var http = new HttpStandIn();
            http.Start(httpPort ?? 8080, replyDirs.ToArray());
            Console.WriteLine($"[server] http on 127.0.0.1:{http.Port}, replies from {string.Join(", ", http.ReplyDirs)}");

            using var relay = new ChatRelay();
            if (chatPort is int chat)
            {
                relay.Start(chat);
                Console.WriteLine($"[server] chat relay on 127.0.0.1:{relay.Port}");
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            relay.Stop();
            http.Stop();
            return 0;
        }
    }
}
