using System.Collections;
using System.Collections.Generic;
using RENNOTO;

namespace FC
{
    /// <summary>
    /// Mounts the content bundles the game's screens and art come from, through the OTA library.
    /// A bundle that is neither built in nor downloaded is reported as failed.
    /// </summary>
    public static class Bundles
    {
        private static bool configured;
        private static List<string> mounted = new List<string>();

        /// <summary>Takes the bundle settings of the OTA library; done before any mount.</summary>
        public static void SetConfig()
        {
            configured = true;
        }

        public static bool IsMounted(string name)
        {
            return mounted.Contains(name);
        }

        /// <summary>Mounts the bundles one a frame, then calls back with the names that failed.</summary>
        public static void MountList(string[] names, Action<List<string>> onDone)
        {
            Coroutines.Run(Mount(names, onDone));
        }

        private static IEnumerator Mount(string[] names, Action<List<string>> onDone)
        {
            List<string> failed = new List<string>();
            foreach (string name in names)
            {
                yield return null;
                if (configured && CoreOTA.GetInstance("default").ExistBundle(name, string.Empty))
                {
                    if (!mounted.Contains(name))
                    {
                        mounted.Add(name);
                    }
                }
                else
                {
                    FC.Debug.LogWarning("Bundle {0} is not there", name);
                    failed.Add(name);
                }
            }
            if (onDone != null)
            {
                onDone(failed);
            }
        }
    }
}
