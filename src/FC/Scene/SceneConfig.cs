using System.Collections.Generic;

namespace FC.Scene
{
    /// <summary>
    /// Where a scene is: in the program itself, or in a bundle to download first.
    /// </summary>
    public class SceneInfo
    {
        public string name;
        public bool isInPack = true;
        public string path;
    }

    /// <summary>
    /// config/SceneConfig: the scenes the game loads.
    /// </summary>
    public class SceneConfig
    {
        public List<SceneInfo> scenes;
    }
}
