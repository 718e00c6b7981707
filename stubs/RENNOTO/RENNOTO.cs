// Stand-in for the RENNOTO OTA / asset-bundle download library: CoreOTA, KFileMgr, KFile, Node<T>.
// It downloads nothing: all content counts as built in, served from the program's own
// <AppContext.BaseDirectory>/Resources folder. Load<TextAsset> reads <path>.json (or .txt);
// Load<GameObject> (or of a component type) gives the prefab that the file <path>.json describes;
// other asset types (textures...) load as null.
//
// A prefab file is a GameObject tree: {"name": ..., "components": [...], "children": [...]}. A
// component is a type name (full or short, looked up among the loaded assemblies, as the engine
// finds a prefab's scripts) or {"type": name, <public field or property>: value, ...}. Prefabs are
// kept, active, under an inactive holder object (like assets, they are not in the scene), so the
// caller's Instantiate makes the live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RENNOTO
{
    // Holder for the result of an asynchronous load.
    public class Node<T>
    {
        public T data;
    }

    // One entry of an OTA file index (server data; the game only passes it along).
    public class KFile
    {
        public string name;
        public string md5;
        public long size;
    }

    public class KFileMgr
    {
        private static readonly Dictionary<string, KFileMgr> instances = new Dictionary<string, KFileMgr>();

        public readonly string name;
        // Built-in content is there at once.
        public bool buildInContentLoaded = true;
        public bool DEBUG_FORCE_USE_BUILDIN;

        private KFileMgr(string name)
        {
            this.name = name;
        }

        public static KFileMgr GetInstance(string name)
        {
            KFileMgr mgr;
            if (!instances.TryGetValue(name, out mgr))
            {
                mgr = new KFileMgr(name);
                instances[name] = mgr;
            }
            return mgr;
        }

        // Would fetch the OTA index to look for updates; there is nothing to fetch.
        public void LoadIndexMd5File()
        {
        }
    }

    public class CoreOTA
    {
        private static readonly Dictionary<string, CoreOTA> instances = new Dictionary<string, CoreOTA>();

        public static KFileMgr fileMgr = KFileMgr.GetInstance("default");

        public readonly string name;
        // Called with the path of an asset that could not be loaded.
        public Action<string> loadFaildAction;

        private CoreOTA(string name)
        {
            this.name = name;
        }

        public static CoreOTA GetInstance(string name = "default")
        {
            CoreOTA ota;
            if (!instances.TryGetValue(name, out ota))
            {
                ota = new CoreOTA(name);
                instances[name] = ota;
            }
            return ota;
        }

        // maxTasks: parallel downloads; there are none.
        public void Init(int maxTasks)
        {
        }

        public void Clear()
        {
        }

        // Every bundle counts as present (built in).
        public bool ExistBundle(string bundle, string version)
        {
            return true;
        }

        // Nothing is downloaded; finishes at once.
        public IEnumerator DownLoadOTA(string bundle, string version)
        {
            yield break;
        }

        // Sets result.data: a TextAsset from Resources/<path>.json or .txt; the prefab of
        // Resources/<path>.json (or its component of type T); else null.
        public IEnumerator Load<T>(string path, string version, Node<T> result)
        {
            object asset = null;
            if (typeof(T) == typeof(TextAsset))
            {
                string text = ReadResourceText(path);
                if (text != null)
                    asset = new TextAsset(text);
            }
            else if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null)
                    asset = typeof(T) == typeof(GameObject) ? prefab : (object)prefab.GetComponent(typeof(T));
            }
            result.data = (T)asset;
            if (asset == null && loadFaildAction != null)
                loadFaildAction(path);
            yield break;
        }

        private static GameObject prefabHolder;
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // The prefab of the file, built once (again after the engine has destroyed it).
        private static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && prefab != null)
                return prefab;
            string text = ReadResourceText(path);
            if (text == null)
                return null;
            if (prefabHolder == null)
            {
                prefabHolder = new GameObject("OTA prefabs");
                prefabHolder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabHolder);
            }
            prefab = BuildPrefab(JObject.Parse(text), prefabHolder.transform);
            prefabs[path] = prefab;
            return prefab;
        }

        private static GameObject BuildPrefab(JObject json, Transform parent)
        {
            GameObject go = new GameObject((string)json["name"] ?? "prefab");
            go.transform.SetParent(parent, false);
            if (json["components"] is JArray components)
                foreach (JToken c in components)
                    AddComponent(go, c);
            if (json["children"] is JArray children)
                foreach (JToken child in children)
                    if (child is JObject childJson)
                        BuildPrefab(childJson, go.transform);
            return go;
        }

        private static void AddComponent(GameObject go, JToken spec)
        {
            JObject json = spec as JObject;
            string typeName = json != null ? (string)json["type"] : (string)spec;
            Type type = FindComponentType(typeName);
            if (type == null)
            {
                Debug.LogError($"OTA prefab '{go.name}': no component type '{typeName}'");
                return;
            }
            Component component = go.GetComponent(type);
            if (component == null)
                component = go.AddComponent(type);
            if (json == null)
                return;
            foreach (JProperty p in json.Properties())
            {
                if (p.Name == "type")
                    continue;
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                FieldInfo field = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.CanWrite)
                    prop.SetValue(component, p.Value.ToObject(prop.PropertyType));
                else if (field != null)
                    field.SetValue(component, p.Value.ToObject(field.FieldType));
                else
                    Debug.LogWarning($"OTA prefab '{go.name}': {type.Name} has no member '{p.Name}'");
            }
        }

        private static Type FindComponentType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Type byName = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t))
                        continue;
                    if (t.FullName == name)
                        return t;
                    if (byName == null && t.Name == name)
                        byName = t;
                }
            }
            return byName;
        }

        private static string ReadResourceText(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string file in new[] { basePath + ".json", basePath + ".txt", basePath })
            {
                if (File.Exists(file))
                    return File.ReadAllText(file);
            }
            return null;
        }
    }
}
