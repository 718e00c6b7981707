// Stand-in for the UnityEngine engine API (part of the project's stubs): GameObject, a named node
// that holds one Transform and any number of components, with activation, component lookup,
// SendMessage and GameObject.Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models a named scene node that holds its Transform and a list of components. AddComponent
    /// first adds any RequireComponent types, then creates the instance while Component.attaching
    /// points at this object, and then registers scripts and Animators with Engine. SetActive
    /// passes activation changes to Engine.RefreshTree. Lookups walk the component list in
    /// insertion order, and for children they walk the Transform tree depth first.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal Transform transformComponent;
        internal bool keepOnLoad;   // DontDestroyOnLoad
        internal bool dying;        // being destroyed: counts as inactive
        bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            base.name = name;
            if (withTransform)
            {
                transformComponent = new Transform();
                transformComponent.Attach(this);
                components.Add(transformComponent);
            }
            Engine.RegisterGameObject(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag here, while Unity throws for a tag that is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || dying || !activeSelfValue) return false;
                Transform parent = transformComponent?.parentTransform;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveSilently(bool value) => activeSelfValue = value;

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{type}' is not a component type that can be added");
                return null;
            }
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type needed in req.Types)
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);

            Component component;
            Component.attaching = this;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                Component.attaching = null;
            }
            component.Attach(this);
            components.Add(component);
            if (component is MonoBehaviour mb)
            {
                Engine.RegisterBehaviour(mb);
                Engine.Refresh(mb);
            }
            if (component is Animator animator) Engine.RegisterAnimator(animator);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Components on this object and its descendants, depth first; inactive objects are skipped unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---------------------------------------------------------------- messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the method of that name (any visibility, 0 or 1 parameter) on every script of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver! (GameObject '{name}')");
        }

        /// <summary>
        /// Scripts receive the message whatever the activation of this object, while Unity sends no
        /// message to an inactive GameObject.
        /// </summary>
        bool Deliver(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) received |= Engine.SendTo(mb, methodName, value);
            return received;
        }

        // ---------------------------------------------------------------- Find

        /// <summary>
        /// The first active GameObject with that name, in creation order. A name with '/' is a path:
        /// "A/B" finds a child B of an object named A; "/A/B" starts at a root object A.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool anchored = name.StartsWith("/");
            string path = anchored ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.SnapshotGameObjects())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (anchored && go.transform.parent != null) continue;
                if (slash < 0) return go;
                Transform found = go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }
    }
}
