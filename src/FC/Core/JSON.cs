using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FC
{
    /// <summary>
    /// JSON text to objects and back.
    /// </summary>
    public static class JSON
    {
        public static T ParseObject<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>Parses any JSON text into a JToken.</summary>
        public static object ParseObject(string text)
        {
            return JToken.Parse(text);
        }

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
