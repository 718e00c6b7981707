using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC
{
    /// <summary>
    /// Small helpers for game objects and loosely typed values.
    /// </summary>
    public static class Util
    {
        /// <summary>Puts the child under the parent with a zero local position.</summary>
        public static void Parent(GameObject parent, GameObject child)
        {
            if (parent == null || child == null)
            {
                return;
            }
            child.transform.parent = parent.transform;
            child.transform.localPosition = Vector3.zero;
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
        }

        /// <summary>Destroys every child of the game object.</summary>
        public static void ClearChildren(this GameObject go)
        {
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(go.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>The first descendant of root with that name (root itself included), or null.</summary>
        public static GameObject GetObject(GameObject root, string name)
        {
            if (root == null)
            {
                return null;
            }
            if (root.name == name)
            {
                return root;
            }
            foreach (Transform child in root.transform)
            {
                GameObject found = GetObject(child.gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>An int from a number, a numeric string or a JSON value; the default otherwise.</summary>
        public static int ParseInt(object value, int defaultValue = 0)
        {
            JValue jv = value as JValue;
            if (jv != null)
            {
                value = jv.Value;
            }
            if (value == null)
            {
                return defaultValue;
            }
            if (value is int || value is long || value is double || value is float || value is bool)
            {
                return System.Convert.ToInt32(value);
            }
            int result;
            if (int.TryParse(value.ToString(), out result))
            {
                return result;
            }
            double d;
            if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                return (int)d;
            }
            return defaultValue;
        }
    }
}
