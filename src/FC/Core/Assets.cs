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

        private static UnityEngine.Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string text = LoadText(path);
                return text == null ? null : new TextAsset(text);
            }
            if (type == typeof(GameObject) || type == typeof(UnityEngine.Object))
            {
                return new GameObject(Path.GetFileName(path));
            }
            UnityEngine.Object art = (UnityEngine.Object)Activator.CreateInstance(type);
            art.name = Path.GetFileName(path);
            return art;
        }
    }
}
