using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FC.Scene
{
    /// <summary>
    /// Loads and unloads the scenes of config/SceneConfig. A loaded scene is a game object with
    /// a SceneController, started a frame after it is loaded.
    /// </summary>
    public class SceneManager
    {
        private Dictionary<string, SceneInfo> infos = new Dictionary<string, SceneInfo>();
        private Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();

        public SceneManager(SceneConfig config)
        {
            if (config != null && config.scenes != null)
            {
                foreach (SceneInfo info in config.scenes)
                {
                    infos[info.name] = info;
                }
            }
        }

        /// <summary>The scene's entry; a scene the config does not name is in the program.</summary>
        public SceneInfo GetSceneInfo(string name)
        {
            SceneInfo info;
            if (!infos.TryGetValue(name, out info))
            {
                info = new SceneInfo();
                info.name = name;
            }
            return info;
        }

        public IEnumerator LoadScene(string name, Action<SceneController> onStart)
        {
            GameObject scene = GetScene(name);
            if (scene == null)
            {
                scene = new GameObject(name);
                scene.AddComponent<SceneController>();
                scenes[name] = scene;
            }
            yield return null;
            if (onStart != null && scene != null)
            {
                onStart(scene.GetComponent<SceneController>());
            }
        }

        public void UnloadScene(string name)
        {
            GameObject scene = GetScene(name);
            scenes.Remove(name);
            if (scene != null)
            {
                Object.DestroyImmediate(scene);
            }
        }

        public GameObject GetScene(string name)
        {
            GameObject scene;
            return scenes.TryGetValue(name, out scene) && scene != null ? scene : null;
        }
    }
}
