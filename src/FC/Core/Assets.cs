using System;
using System.IO;
using UnityEngine;

namespace FC
{
    /// <summary>
    /// Loads the program's resources by path. Text assets are the files under Resources/ in the
    /// program's folder (path + ".json" or ".txt"); art (models, fonts, textures) is a blank
    /// placeholder, because nothing is drawn.
    /// </summary>
    public static class Assets
    {
        public static string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static UnityEngine.Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        /// <summary>The text of Resources/path(.json|.txt), or null when there is no such file.</summary>
        public static string LoadText(string path)
        {
            foreach (string ext in new string[] { ".json", ".txt", string.Empty })
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                {
                    return File.ReadAllText(file);
                }
            }
            return null;
        }

        /// <summary>Materials are not drawn, so there is nothing to fix up.</summary>
        public static void FixupEditorMaterials(GameObject go)
        {
        }

        /// <summary>
        /// A prefab that holds UI nodes the code looks up (such as the versus stones' stat panels) is
        /// built from the layout of the same path in the layout folder (Resources/ui/&lt;path&gt;.json).
        /// Like a prefab asset it is not in the scene: it lies active under an inactive holder, so
        /// the copies Instantiate makes of it are active. Null when there is no such layout.
        /// </summary>
        private static GameObject LoadUIPrefab(string path)
        {
            FC.UI.ScreensManager screens = FC.UI.ScreensManager.Instance;
            if (screens == null || !screens.HasLayout(path))
            {
                return null;
            }
            if (prefabHolder_ == null)
            {
                prefabHolder_ = new GameObject("UIPrefabs");
                prefabHolder_.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabHolder_);
            }
            FC.UI.UINode node = screens.CreateLayout(path, prefabHolder_.transform);
            if (node == null)
            {
                return null;
            }
            node.gameObject.name = Path.GetFileName(path);
            node.gameObject.SetActive(true);
            return node.gameObject;
        }

        private static GameObject prefabHolder_;

        private static UnityEngine.Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string text = LoadText(path);
                return text == null ? null : new TextAsset(text);
            }
            if (type == typeof(GameObject) || type == typeof(UnityEngine.Object))
            {
                GameObject prefab = LoadUIPrefab(path);
                return prefab != null ? prefab : new GameObject(Path.GetFileName(path));
            }
            UnityEngine.Object art = (UnityEngine.Object)Activator.CreateInstance(type);
            art.name = Path.GetFileName(path);
            return art;
        }
    }
}
