// Stand-in for the UnityEngine engine API (part of the project's stubs): PlayerPrefs, kept in a JSON
// file (PlayerPrefs.FilePath) that is written on every Set and Delete.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object sync = new();
        static Dictionary<string, object> values;   // int, float or string; null until loaded
        static string filePath = DefaultPath();

        static string DefaultPath()
        {
            string env = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
            return string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json") : env;
        }

        /// <summary>Stand-in only: the JSON file that holds the prefs. Setting it reloads from the new file.</summary>
        public static string FilePath
        {
            get { lock (sync) return filePath; }
            set { lock (sync) { filePath = value; values = null; } }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key)
        {
            lock (sync) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Values.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (sync) Write();
        }

        // A key of another type reads as the default, as in Unity.
        static T Get<T>(string key, T defaultValue)
        {
            lock (sync) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            lock (sync)
            {
                Values[key] = value;
                // The file is rewritten on each change here; Unity keeps changes in memory and
                // writes them to disk only on Save or when the application quits.
                Write();
            }
        }

        static Dictionary<string, object> Values => values ??= Load();

        static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return loaded;
            try
            {
                foreach (var (key, token) in JObject.Parse(File.ReadAllText(filePath)))
                {
                    switch (token.Type)
                    {
                        case JTokenType.Integer: loaded[key] = (int)token; break;
                        case JTokenType.Float: loaded[key] = (float)token; break;
                        case JTokenType.String: loaded[key] = (string)token; break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                Console.Error.WriteLine($"[PlayerPrefs] cannot read {filePath}: {e.Message}");
            }
            return loaded;
        }

        static void Write()
        {
            var json = new JObject();
            foreach (var (key, value) in Values) json[key] = JToken.FromObject(value);
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(filePath, json.ToString(Formatting.Indented));
            }
            catch (IOException e)
            {
                Console.Error.WriteLine($"[PlayerPrefs] cannot write {filePath}: {e.Message}");
            }
        }

        /// <summary>Engine.Reset: forget the in-memory copy; the next access reads the file again.</summary>
        internal static void ForgetCache()
        {
            lock (sync) values = null;
        }
    }
}
