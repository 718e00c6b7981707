// Stand-in for the JsonFx.Json library (v1 static API): JsonReader.Deserialize<T> and
// JsonWriter.Serialize, handed on to Newtonsoft.Json.
// Like JsonFx v1 it writes public fields and readable public properties under their own names;
// write-only properties are skipped and null values are left out to keep chat frames compact.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            // Keep date-like strings as they are (e.g. when reading into Dictionary<string,string>).
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return default(T);
            return JsonConvert.DeserializeObject<T>(value, Settings);
        }
    }

    public static class JsonWriter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new ReadableMembersResolver(),
            Formatting = Formatting.None,
        };

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        // Leaves out properties that cannot be read (write-only setters such as
        // CSendWhisperContent.targetId), as JsonFx v1 does.
        private class ReadableMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                PropertyInfo info = member as PropertyInfo;
                if (info != null && (info.GetMethod == null || !info.GetMethod.IsPublic))
                    property.ShouldSerialize = _ => false;
                return property;
            }
        }
    }
}
