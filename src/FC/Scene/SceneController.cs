using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FC.Scene
{
    /// <summary>
    /// The root of a loaded scene: its camera, the named mount points that figures and effects
    /// are put on, and its animations. Nothing is drawn, so an animation only takes its time.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        /// <summary>Seconds an animation takes from its start (0) to its end (1).</summary>
        public float animationLength = 1f;

        private Camera camera_;
        private HashSet<string> removed = new HashSet<string>();

        public Camera camera
        {
            get
            {
                if (camera_ == null)
                {
                    GameObject go = new GameObject("Camera");
                    go.transform.parent = transform;
                    camera_ = go.AddComponent<Camera>();
                }
                return camera_;
            }
        }

        /// <summary>The child of that name, made on first use.</summary>
        public GameObject GetMountPoint(string name)
        {
            GameObject point = Util.GetObject(gameObject, name);
            if (point == null)
            {
                point = new GameObject(name);
                Util.Parent(gameObject, point);
            }
            return point;
        }

        /// <summary>Plays the animation from one point of it to another, then calls back.</summary>
        public IEnumerator PlayAnimation(string name, float from = 0f, Action onEnd = null, float to = 1f)
        {
            removed.Remove(name);
            yield return new WaitForSeconds(Mathf.Max(0f, to - from) * animationLength);
            if (onEnd != null && !removed.Contains(name))
            {
                onEnd();
            }
        }

        public void RemoveAnimation(string name)
        {
            removed.Add(name);
        }
    }
}
