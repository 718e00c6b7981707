/*
 * Runs the client's WWW end point against an HTTP server in the same process. The client reaches
 * that server by setting the process-wide default HttpClient proxy to the server's local port.
 * Each test resets the engine, builds a fresh data store manager and end point on the facade from
 * the config assets, and sends one request. It then pumps engine frames until a callback or event
 * has fired. Dispose stops the server and puts back the proxy and the engine state, because both
 * are static and would leak into the next test in the collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using FC;
using FC.DS;
using FC.Net;
using GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The client's server end point (FC.Net) against the stand-in server in the same process,
    /// reached as the HTTP proxy of the URL the game names, with frames driven by the engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public sealed class NetTests : IDisposable
    {
        /// <summary>
        /// This host is only ever requested through the proxy set by UseServerAt, so the local
        /// server answers in its place.
        /// </summary>
        const string ServerUrl = "http://dev.cardserver.example/cardserver/public/";

        readonly HttpStandIn server = new HttpStandIn();
        /// <summary>
        /// Captured when the test is built, before any test overwrites the static default, so
        /// Dispose can restore it.
        /// </summary>
        readonly IWebProxy proxyBefore = HttpClient.DefaultProxy;

        public NetTests()
        {
            Engine.Reset();
            server.Log = TextWriter.Null;
        }

        public void Dispose()
        {
            server.Stop();
            HttpClient.DefaultProxy = proxyBefore;
            Engine.Reset();
        }

        [Fact]
        public void Reply_fills_the_stores_then_hands_on_its_messages_in_order()
        {
            // One reply file, for the getMembers request. It writes a name into the playerinfo
            // store and carries two messages, getMembers and levelUP.
            string replies = Directory.CreateTempSubdirectory("replies").FullName;
            File.WriteAllText(Path.Combine(replies, "getMembers.json"),
                """{"ds": {"playerinfo": {"name": "Aria"}}, "msgs": [{"id": "getMembers", "data": {"nextPage": 1}}, {"id": "levelUP", "data": 2}]}""");
            // The port that Start returns becomes the proxy address.
            UseServerAt(server.Start(0, replies));
            WWWEndPoint endPoint = NewEndPoint();
            // gaid is added to the end point, not to the request, yet it arrives among the
            // request's fields, as the last assertion shows.
            endPoint.AddData("gaid", "g-1");
            var seen = new List<string>();
            // Each record includes the store's name value at the moment the message is handled.
            // Both expected strings end in the name, which proves the store was written before the
            // first message was handed on.
            Facade.Instance.emitter.On<ResponseHead, JToken>("OnNetEvent", (head, data) =>
                seen.Add($"{head.id} {data.ToString(Formatting.None)} {Facade.Instance.dataStoreManager.GetValue("playerinfo", "name")}"));

            Request request = NetEventsFactory.CreateRequest("getMembers");
            request.AddData("guildId", 7);
            request.AddData("page", 0);
            Response response = null;
            endPoint.Service(request, r => response = r);
            RunUntil(() => response != null);

            // The list order shows the messages are emitted in the order the reply lists them.
            Assert.Equal(new[] { """getMembers {"nextPage":1} Aria""", "levelUP 2 Aria" }, seen);
            ReceivedRequest got = Assert.Single(server.Requests);
            Assert.Equal("getMembers", got.Id);
            // Integer fields such as 7 and 0 arrive as the strings "7" and "0".
            Assert.Equal(("7", "0", "g-1"), (got.Fields["guildId"], got.Fields["page"], got.Fields["gaid"]));
        }

        [Fact]
        public void Request_with_nothing_listening_ends_in_net_error()
        {
            // The port was free a moment ago and nothing listens on it, so the connection through
            // this proxy fails.
            UseServerAt(ClosedPort());
            WWWEndPoint endPoint = NewEndPoint();
            Response failed = null;
            Facade.Instance.emitter.On<Response>("net_error", r => failed = r);

            Request request = NetEventsFactory.CreateRequest("getGuild");
            // No callback is given here, so the failure is seen only through the net_error event.
            // That event carries the same Request object and a non-null error.
            endPoint.Service(request);
            RunUntil(() => failed != null);

            Assert.Same(request, failed.request);
            Assert.NotNull(failed.error);
        }

        /// <summary>The facade's stores and end point as start.cs makes them, from the shipped configs.</summary>
        static WWWEndPoint NewEndPoint()
        {
            Facade facade = Facade.Instance;
            facade.dataStoreManager = new DataStoreManager(JSON.ParseObject<DataStoreConfig>(Assets.LoadText("config/DataStore")));
            facade.apiEndPoint = new WWWEndPoint(ServerUrl, JSON.ParseObject<NetEventsConfig>(Assets.LoadText("config/NetEvent")));
            return facade.apiEndPoint;
        }

        static void UseServerAt(int port)
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        static int ClosedPort()
        {
            // Port 0 makes the operating system assign a free port. The port is read and the
            // listener stopped, leaving a port with no listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // Advances the engine in 0.05 s steps until the condition holds. It fails once 15 s of
            // real time, not game time, have passed.
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "no reply within 15 s");
                Engine.RunFor(0.05f);
            }
        }
    }
}
