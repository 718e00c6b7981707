using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FC.Net
{
    /// <summary>
    /// Makes requests by id from the config the end point was made with.
    /// </summary>
    public static class NetEventsFactory
    {
        private static Dictionary<string, NetEventsConfig.EventInfo> events = new Dictionary<string, NetEventsConfig.EventInfo>();

        /// <summary>
        /// A new request for the id, with the config's default fields, or null (and an error in
        /// the log) when the config has no such id.
        /// </summary>
        public static Request CreateRequest(string id)
        {
            NetEventsConfig.EventInfo info;
            if (id == null || !events.TryGetValue(id, out info))
            {
                FC.Debug.LogError("NetEventsFactory: no request \"{0}\" in config/NetEvent", id);
                return null;
            }
            Request request = new Request(id, string.IsNullOrEmpty(info.route) ? id : info.route);
            if (info.data != null)
            {
                foreach (KeyValuePair<string, JToken> field in info.data)
                {
                    request.data[field.Key] = field.Value.DeepClone();
                }
            }
            return request;
        }

        /// <summary>Takes the requests of the config (the end point's constructor calls this).</summary>
        internal static void Use(NetEventsConfig config)
        {
            events = new Dictionary<string, NetEventsConfig.EventInfo>();
            if (config == null || config.events == null)
            {
                return;
            }
            foreach (NetEventsConfig.EventInfo info in config.events)
            {
                if (info != null && !string.IsNullOrEmpty(info.id))
                {
                    events[info.id] = info;
                }
            }
        }
    }
}
