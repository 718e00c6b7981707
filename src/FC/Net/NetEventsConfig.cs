using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FC.Net
{
    /// <summary>
    /// config/NetEvent: every request the game makes, by id, with the route it is posted to
    /// (after the server URL) and the fields it starts with.
    /// {"events": [{"id": "heartbeat", "route": "heartbeat", "data": {"ConnectingMask": "false"}}, ...]}
    /// </summary>
    public class NetEventsConfig
    {
        public class EventInfo
        {
            public string id;

            /// <summary>The path after the server URL; the id when it is missing.</summary>
            public string route;

            /// <summary>Default fields of the request; may be missing.</summary>
            public JObject data;
        }

        public List<EventInfo> events;
    }
}
