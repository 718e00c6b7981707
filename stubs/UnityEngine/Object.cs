// Stand-in for the UnityEngine engine API (part of the project's stubs): the base Object, with
// instance ids, Unity's "a destroyed object equals null" comparison, Instantiate (a deep copy of a
// GameObject tree), Destroy/DestroyImmediate, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        public int GetInstanceID() => instanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        // Like Unity: a destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // ---------------------------------------------------------------- Instantiate

        public static Object Instantiate(Object original) => Cloner.Clone(original, false, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, false, default, default);

        // ---------------------------------------------------------------- Destroy and friends

        /// <summary>Destroys the object at the end of the current frame (or <paramref name="t"/> seconds later).</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset with
        /// DestroyImmediate unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of whatever tree the target sits in; Unity keeps only root
            // GameObjects, or components on them, and ignores a child's object with a warning.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        /// <summary>First object of that type on an active GameObject, in creation order.</summary>
        public static Object FindObjectOfType(Type type)
        {
            // Unity gives no fixed order among matches, so this creation-order walk can pick a
            // different object than Unity would.
            foreach (GameObject go in Engine.SnapshotGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        // Used by the cloner: a fresh identity for a field-by-field copy.
        internal Object CopyWithNewIdentity()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastId);
            copy.destroyed = false;
            return copy;
        }

        /// <summary>
        /// Instantiate: copies every GameObject of the tree and every component field by field, then points
        /// fields that referenced objects inside the original tree at their copies (also inside arrays,
        /// List&lt;T&gt;, Dictionary&lt;K,V&gt; and the game's own [Serializable] classes and structs, which get
        /// new instances). Delegates are not copied (null), as the engine does not serialize them.
        /// </summary>
        static class Cloner
        {
            static readonly MethodInfo memberwiseClone =
                typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

            public static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
            {
                if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
                GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
                if (sourceRoot == null)
                {
                    Object plain = original.CopyWithNewIdentity();
                    plain.name = original.name + "(Clone)";
                    return plain;
                }

                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copies = new List<Component>();
                GameObject root = CopyTree(sourceRoot, null, map, copies);
                foreach (Component c in copies)
                    if (c is not Transform) RemapFields(c, c.GetType(), map);
                root.name = sourceRoot.name + "(Clone)";
                if (placed)
                {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
                Engine.RefreshTree(root);
                return original is GameObject ? root : (Object)map[original];
            }

            static GameObject CopyTree(GameObject source, Transform parentCopy, Dictionary<object, object> map, List<Component> copies)
            {
                var go = new GameObject(source.name, false);
                go.layer = source.layer;
                go.tag = source.tag;
                go.SetActiveSilently(source.activeSelf);
                map[source] = go;
                foreach (Component c in source.components)
                {
                    // Every field is carried over by MemberwiseClone, serialized or not; Unity's
                    // Instantiate copies only serialized fields, so private non-serialized fields
                    // keep their initial values on a Unity clone.
                    var copy = (Component)c.CopyWithNewIdentity();
                    copy.ResetForCopy(go);
                    go.components.Add(copy);
                    if (copy is Transform t)
                    {
                        go.transformComponent = t;
                        t.parentTransform = parentCopy;
                        parentCopy?.children.Add(t);
                    }
                    if (copy is MonoBehaviour mb) Engine.RegisterBehaviour(mb);
                    if (copy is Animator animator) Engine.RegisterAnimator(animator);
                    map[c] = copy;
                    copies.Add(copy);
                }
                foreach (Transform child in source.transform.children.ToArray())
                    CopyTree(child.gameObject, go.transform, map, copies);
                return go;
            }

            static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";

            // Remaps the instance fields of obj declared by `type` and its bases (engine bases excluded).
            static void RemapFields(object obj, Type type, Dictionary<object, object> map)
            {
                for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                        object value = f.GetValue(obj);
                        object mapped = Remap(value, map);
                        if (!ReferenceEquals(value, mapped) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(obj, mapped);
                    }
                }
            }

            static object Remap(object value, Dictionary<object, object> map)
            {
                switch (value)
                {
                    case null: return null;
                    case Delegate: return null;
                    case Object uo: return map.TryGetValue(uo, out object m) ? m : uo;
                    case string: return value;
                }
                if (map.TryGetValue(value, out object done)) return done;
                Type type = value.GetType();
                if (type.IsPrimitive || type.IsEnum) return value;

                if (value is Array array)
                {
                    Array copy = (Array)array.Clone();
                    map[value] = copy;
                    if (array.Rank == 1 && NeedsRemap(type.GetElementType()))
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    map[value] = list;
                    foreach (object item in (IList)value) list.Add(Remap(item, map));
                    return list;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    var dict = (IDictionary)Activator.CreateInstance(type);
                    map[value] = dict;
                    // Dictionary contents are copied into the clone here, whereas Unity's
                    // serializer does not handle Dictionary fields, so a Unity clone does not
                    // carry their entries.
                    foreach (DictionaryEntry e in (IDictionary)value) dict[Remap(e.Key, map)] = Remap(e.Value, map);
                    return dict;
                }
                // The game's own [Serializable] classes and structs are copied by value, like the engine does.
                if (IsSerializable(type) && !IsSystemType(type))
                {
                    object copy = memberwiseClone.Invoke(value, null);
                    if (!type.IsValueType) map[value] = copy;
                    RemapFields(copy, type, map);
                    return copy;
                }
                return value;
            }

            static bool NeedsRemap(Type element) =>
                !(element.IsPrimitive || element.IsEnum || element == typeof(string) || (element.IsValueType && !IsSerializable(element)));

            static bool IsSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

            static bool IsSystemType(Type t) =>
                t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.") || t.Namespace.StartsWith("Newtonsoft."));
        }
    }
}
