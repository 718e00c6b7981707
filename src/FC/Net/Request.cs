using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FC.Net
{
    /// <summary>
    /// One request to the game server: the id it was made for and its fields. NetEventsFactory
    /// makes it with the defaults config/NetEvent gives the id; the game adds the rest with
    /// AddData and sends it with WWWEndPoint.Service.
    /// </summary>
    public class Request
    {
        /// <summary>The request id (the name in config/NetEvent).</summary>
        public string id;

        /// <summary>The fields sent, in the order they were added.</summary>
        public JObject data = new JObject();

        /// <summary>False: a transport failure opens no retry dialog and shows no busy overlay.</summary>
        public bool needRetry = true;

        /// <summary>When set, each message of the reply goes here instead of to "OnNetEvent".</summary>
        public FC.Action<ResponseHead, JToken> actionCallBack;

        /// <summary>Gets the raw text of the reply.</summary>
        public FC.Action<string> textCallback;

        /// <summary>The callback given to Service, kept so that a retry can send the request again.</summary>
        public object userData;

        /// <summary>The path after the server URL that the request is posted to.</summary>
        internal string route;

        /// <summary>The global fields of the end point that the last Service merged into data.</summary>
        internal List<string> mergedKeys = new List<string>();

        public Request(string id, string route)
        {
            this.id = id;
            this.route = route;
        }

        /// <summary>Sets a field: a string, a number, a bool or any JSON value.</summary>
        public void AddData(string key, object value)
        {
            JToken token = value as JToken;
            if (token == null)
            {
                token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
            data[key] = token;
        }

        /// <summary>
        /// The field as T, or T's default when it is missing. As a string it is the text that goes
        /// on the wire (a number or a bool as its JSON text).
        /// </summary>
        public T GetData<T>(string key)
        {
            JToken token;
            if (!data.TryGetValue(key, out token) || token == null || token.Type == JTokenType.Null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)WireText(token);
            }
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>A field's value as it is sent: strings as they are, other values as JSON text.</summary>
        internal static string WireText(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return string.Empty;
            }
            if (token.Type == JTokenType.String)
            {
                return (string)token;
            }
            return token.ToString(Formatting.None);
        }
    }
}
