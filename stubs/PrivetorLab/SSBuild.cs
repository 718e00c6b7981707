// Stand-in for the PrivetorLab vendor SDK: build settings (PrivetorLab.SSBuild) and the
// Dictionary toJson() helper (PrivetorLab.U3D, where SODAImpl.cs finds it).
using System.Collections.Generic;
using PrivetorLab.Util;

namespace PrivetorLab
{
    public class SSBuild
    {
        public static bool isDebug = false;
        public static string gameVersion = "1.0.0";

        // Loads the in-app build settings; the stand-in's are the fixed values above.
        public static void LoadInApp()
        {
        }

        public static void DebugLog()
        {
            KDebug.Log("SSBuild isDebug:{0} gameVersion:{1}", isDebug, gameVersion);
        }
    }
}

namespace PrivetorLab.U3D
{
    public static class KDictionaryExtensions
    {
        public static string toJson(this Dictionary<string, string> dic)
        {
            return JsonFx.Json.JsonWriter.Serialize(dic);
        }
    }
}
