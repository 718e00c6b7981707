// Stand-in for the UnityEngine engine API (part of the project's stubs): Component, Behaviour and
// MonoBehaviour. The engine messages (Awake, OnEnable, Start, Update...) are called by Engine.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        // Set by AddComponent while the constructor runs, so gameObject is known from the start.
        [ThreadStatic] internal static GameObject attaching;
        GameObject owner;

        public Component()
        {
            owner = attaching;
        }

        internal void Attach(GameObject go) => owner = go;

        internal virtual void ResetForCopy(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transformComponent;
        /// <summary>The Camera on the same object, if any (a Unity 4 shortcut).</summary>
        public Camera camera => GetComponent<Camera>();

        public string tag
        {
            get => owner?.tag;
            set { if (owner != null) owner.tag = value; }
        }

        internal override string GetName() => owner != null ? owner.name : base.GetName();

        internal override void SetName(string value)
        {
            if (owner != null) owner.name = value;
            else base.SetName(value);
        }

        public Component GetComponent(Type type) => owner?.GetComponent(type);
        public T GetComponent<T>() => owner != null ? owner.GetComponent<T>() : default;
        public T[] GetComponents<T>() => owner != null ? owner.GetComponents<T>() : new T[0];
        public T GetComponentInChildren<T>() => owner != null ? owner.GetComponentInChildren<T>() : default;
        public T GetComponentInChildren<T>(bool includeInactive) => owner != null ? owner.GetComponentInChildren<T>(includeInactive) : default;
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner != null ? owner.GetComponentsInChildren<T>(includeInactive) : new T[0];
        public T GetComponentInParent<T>() => owner != null ? owner.GetComponentInParent<T>() : default;

        public void SendMessage(string methodName) => owner?.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => owner?.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => owner?.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => owner?.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Engine.
        internal bool awoken;   // Awake was called
        internal bool live;     // OnEnable was called and OnDisable not since
        internal bool started;  // Start was called

        internal override void ResetForCopy(GameObject go)
        {
            base.ResetForCopy(go);
            awoken = live = started = false;
        }

        /// <summary>Calls the method of that name (no parameters) after <paramref name="time"/> seconds of game time.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        /// <summary>Calls the method after <paramref name="time"/> seconds, then every <paramref name="repeatRate"/> seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.AddInvoke(this, methodName, time, Math.Max(0f, repeatRate));

        public void CancelInvoke() => Engine.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
