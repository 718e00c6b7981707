using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FC.DS;

namespace FC.Net
{
    /// <summary>
    /// The game server as the client sees it. Service posts a request as a form to the server URL
    /// plus the request's route; the replies are handed to the game by Update, on the main loop,
    /// in the order they finished.
    /// A reply is a JSON object {"ds": {store: contents}, "dsVersion": {store: n}, "msgs": [{id,
    /// data}]} (every key optional). The contents of "ds" go into the global stores of those names
    /// first, then each message goes to the request's actionCallBack, or else is emitted as
    /// "OnNetEvent"(ResponseHead, data); then the Service callback gets the Response and
    /// textCallback the raw text. A request that fails on the way (no connection, a status other
    /// than 200, a body that is not a JSON object) emits "net_error"(Response).
    /// Around each request "OnNetRequest"(request, true/false) is emitted; requests that retry and
    /// whose ConnectingMask is not "false" also emit "OnConnecting"(true) when sent and
    /// "OnConnecting"(false) when none of them is open any more.
    /// </summary>
    public class WWWEndPoint
    {
        /// <summary>Runs on every request just before it is sent (the game signs it here).</summary>
        public static FC.Action<Request> encodeAction;

        private class Pending
        {
            public Request request;
            public FC.Action<Response> callback;
            public bool counted;
            public string text;
            public string error;
        }

        private string serverUrl;
        private HttpClient client;
        private JObject globals = new JObject();
        private List<Pending> finished = new List<Pending>();
        private int openCounted;

        /// <summary>
        /// An end point for the server; the config is also the one NetEventsFactory makes
        /// requests from. HttpClient's default handler is used, so the standard proxy settings
        /// (HTTP_PROXY, HttpClient.DefaultProxy) apply.
        /// </summary>
        public WWWEndPoint(string serverUrl, NetEventsConfig config)
        {
            this.serverUrl = serverUrl ?? string.Empty;
            NetEventsFactory.Use(config);
            client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>A field sent with every request from now on.</summary>
        public void AddData(string key, object value)
        {
            JToken token = value as JToken;
            globals[key] = token != null ? token : (value == null ? JValue.CreateNull() : JToken.FromObject(value));
        }

        /// <summary>Stops sending the global field.</summary>
        public void DelData(string key)
        {
            globals.Remove(key);
        }

        /// <summary>Sends the request; callback gets the Response once the reply was handed on.</summary>
        public void Service(Request request, FC.Action<Response> callback = null)
        {
            if (request == null)
            {
                FC.Debug.LogError("WWWEndPoint.Service: no request");
                return;
            }
            request.userData = callback;
            Merge(request);
            if (encodeAction != null)
            {
                encodeAction(request);
            }

            Pending pending = new Pending();
            pending.request = request;
            pending.callback = callback;
            pending.counted = request.needRetry && request.GetData<string>("ConnectingMask") != "false";

            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, JToken> field in request.data)
            {
                form.Add(new KeyValuePair<string, string>(field.Key, Request.WireText(field.Value)));
            }

            Emit("OnNetRequest", request, true);
            if (pending.counted)
            {
                openCounted++;
                Emit("OnConnecting", true);
            }

            try
            {
                client.PostAsync(Url(request), new FormUrlEncodedContent(form)).ContinueWith(delegate(Task<HttpResponseMessage> sent)
                {
                    Received(pending, sent);
                });
            }
            catch (Exception e)
            {
                Finish(pending, null, e.Message);
            }
        }

        /// <summary>Hands the finished replies to the game; the facade calls this every frame.</summary>
        public void Update()
        {
            Pending[] done;
            lock (finished)
            {
                if (finished.Count == 0)
                {
                    return;
                }
                done = finished.ToArray();
                finished.Clear();
            }
            foreach (Pending pending in done)
            {
                Handle(pending);
            }
        }

        /// <summary>Puts the current global fields (and the store versions) into the request.</summary>
        private void Merge(Request request)
        {
            // Globals merged by an earlier send go first, so a field deleted since is not sent again.
            foreach (string key in request.mergedKeys)
            {
                request.data.Remove(key);
            }
            request.mergedKeys.Clear();
            foreach (KeyValuePair<string, JToken> field in globals)
            {
                request.data[field.Key] = field.Value.DeepClone();
                request.mergedKeys.Add(field.Key);
            }
            request.data.Remove("dsVersion");
            Facade facade = Facade.Instance;
            if (facade.SendDSVersion && facade.dataStoreManager != null)
            {
                request.AddData("dsVersion", FC.JSON.SerializeObject(facade.dataStoreManager.GetVersions()));
            }
        }

        private string Url(Request request)
        {
            string route = request.route ?? request.id;
            if (serverUrl.EndsWith("/") || route.StartsWith("/") || serverUrl.Length == 0)
            {
                return serverUrl + route;
            }
            return serverUrl + "/" + route;
        }

        /// <summary>Runs off the main loop, when the server has answered or the request failed.</summary>
        private void Received(Pending pending, Task<HttpResponseMessage> sent)
        {
            if (sent.IsFaulted || sent.IsCanceled)
            {
                Finish(pending, null, Reason(sent));
                return;
            }
            HttpResponseMessage reply = sent.Result;
            reply.Content.ReadAsStringAsync().ContinueWith(delegate(Task<string> read)
            {
                if (read.IsFaulted || read.IsCanceled)
                {
                    Finish(pending, null, Reason(read));
                }
                else if ((int)reply.StatusCode != 200)
                {
                    Finish(pending, read.Result, "HTTP " + (int)reply.StatusCode + " " + reply.ReasonPhrase);
                }
                else
                {
                    Finish(pending, read.Result, null);
                }
                reply.Dispose();
            });
        }

        private static string Reason(Task task)
        {
            if (task.IsCanceled)
            {
                return "timed out";
            }
            Exception e = task.Exception.GetBaseException();
            return e.Message;
        }

        private void Finish(Pending pending, string text, string error)
        {
            pending.text = text;
            pending.error = error;
            lock (finished)
            {
                finished.Add(pending);
            }
        }

        /// <summary>Hands one finished request to the game (main loop).</summary>
        private void Handle(Pending pending)
        {
            Request request = pending.request;
            Response response = new Response(request);
            response.text = pending.text;
            response.error = pending.error;

            JObject body = null;
            if (response.error == null)
            {
                body = ParseBody(pending.text);
                if (body == null)
                {
                    response.error = "the reply is not a JSON object";
                }
            }
            if (response.error != null)
            {
                FC.Debug.LogWarning("request {0} failed: {1}", request.id, response.error);
                Ended(pending);
                Emit("net_error", response);
                return;
            }

            FillStores(body["ds"] as JObject);
            SetVersions(body["dsVersion"] as JObject);
            JArray messages = body["msgs"] as JArray;
            if (messages != null)
            {
                response.messages = messages;
            }
            foreach (JToken message in response.messages)
            {
                ResponseHead head = new ResponseHead(message);
                JToken data = message is JObject ? message["data"] : null;
                if (request.actionCallBack != null)
                {
                    try
                    {
                        request.actionCallBack(head, data);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
                else
                {
                    Emit("OnNetEvent", head, data);
                }
            }
            if (pending.callback != null)
            {
                try
                {
                    pending.callback(response);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
            if (request.textCallback != null)
            {
                try
                {
                    request.textCallback(response.text);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
            Ended(pending);
        }

        /// <summary>The reply's JSON object, or null when the text is not one.</summary>
        private static JObject ParseBody(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
                {
                    // Date-like strings stay strings, as the server sent them.
                    reader.DateParseHandling = DateParseHandling.None;
                    JObject body = JToken.ReadFrom(reader) as JObject;
                    if (reader.Read())
                    {
                        return null;
                    }
                    return body;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void FillStores(JObject stores)
        {
            if (stores == null)
            {
                return;
            }
            DataStoreManager manager = Facade.Instance.dataStoreManager;
            foreach (KeyValuePair<string, JToken> entry in stores)
            {
                DataStore ds = manager.GetDataStore(entry.Key);
                if (ds == null)
                {
                    ds = manager.CreateDataStoreJson(entry.Key);
                }
                try
                {
                    ds.SetValue(string.Empty, entry.Value);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        private static void SetVersions(JObject versions)
        {
            if (versions == null)
            {
                return;
            }
            DataStoreManager manager = Facade.Instance.dataStoreManager;
            foreach (KeyValuePair<string, JToken> entry in versions)
            {
                DataStore ds = manager.GetDataStore(entry.Key);
                if (ds != null)
                {
                    ds.version = Util.ParseInt(entry.Value, 0);
                }
            }
        }

        /// <summary>The end notices of a request that was handed on or failed.</summary>
        private void Ended(Pending pending)
        {
            Emit("OnNetRequest", pending.request, false);
            if (pending.counted)
            {
                openCounted--;
                if (openCounted <= 0)
                {
                    openCounted = 0;
                    Emit("OnConnecting", false);
                }
            }
        }

        /// <summary>Emits on the facade; a listener's exception is logged and does not stop the request.</summary>
        private static void Emit(string name, params object[] args)
        {
            try
            {
                Facade.Instance.emitter.Emit(name, args);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
