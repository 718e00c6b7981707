using Newtonsoft.Json.Linq;

namespace FC.Net
{
    /// <summary>
    /// What came back for a request: the raw text and its messages, or the error when the
    /// request failed on the way (no connection, a status other than 200, a body that is not a
    /// JSON object).
    /// </summary>
    public class Response
    {
        public Request request;

        /// <summary>The body of the reply; null when nothing came back.</summary>
        public string text;

        /// <summary>The reply's messages ({id, data}) in order; empty when it had none.</summary>
        public JArray messages = new JArray();

        /// <summary>Why the request failed; null when it did not.</summary>
        public string error;

        public Response(Request request)
        {
            this.request = request;
        }
    }

    /// <summary>
    /// The head of one message of a reply: its event id.
    /// </summary>
    public class ResponseHead
    {
        public string id;

        /// <summary>Reads the head from a whole message {id, data}.</summary>
        public ResponseHead(JToken message)
        {
            JObject obj = message as JObject;
            if (obj != null && obj["id"] != null && obj["id"].Type != JTokenType.Null)
            {
                id = (string)obj["id"];
            }
        }
    }
}
