// Stand-in for the RENNOTO OTA / asset-bundle download library: CoreOTA, KFileMgr, KFile, Node<T>.
// It downloads nothing: all content counts as built in. Load<TextAsset> reads
// <AppContext.BaseDirectory>/Resources/<path>.json (or .txt); other asset types load as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

        // Sets result.data: a TextAsset from Resources/<path>.json or .txt, else null.
        public IEnumerator Load<T>(string path, string version, Node<T> result)
        {
            object asset = null;
            if (typeof(T) == typeof(TextAsset))
            {
                string text = ReadResourceText(path);
                if (text != null)
                    asset = new TextAsset(text);
            }
            result.data = (T)asset;
            if (asset == null && loadFaildAction != null)
                loadFaildAction(path);
            yield break;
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
