/*
 * Reads a layout's JSON, through a per-builder cache, and creates GameObjects with UINode
 * components, setting public members by reflection from the JSON keys. Build drives a recursive
 * BuildInto, which applies a node's properties, then its sub-layout reference, its extra
 * components, its children and its list item template. Members that name another node by id can
 * only be filled once the whole tree exists. Apply therefore queues them in pending_, and Resolve
 * fills them at the end of Build. Type names are looked up across the loaded assemblies, and the
 * results are kept in a static cache shared by all builders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Builds node trees from layout files (Resources/ui/&lt;name&gt;.json, format in
    /// /tmp/coord/ui-layout.md). A node is a JSON object: "id" (its GameObject's name), "type"
    /// (its UINode type, UINode when absent), "children", "components" (other scripts on its
    /// GameObject), "item" (a list's item template), "ref" (the sub-layout a UIReference holds),
    /// "active" (false: starts hidden), and any public field or property of the node by name
    /// ("text", "position", "size", "click"...). Keys starting with "//" or "_" are comments.
    /// </summary>
    internal class UILayoutBuilder
    {
        /// <summary>
        /// Holds one member that names a node by id and has not been set yet: the object, the
        /// member, the member's type and the id it names.
        /// </summary>
        private class PendingRef
        {
            public object target;
            public MemberInfo member;
            public Type type;
            public string id;
        }

        /// <summary>
        /// These keys drive the building itself, so BuildInto never applies them as members of the
        /// node.
        /// </summary>
        private static readonly string[] Reserved = { "id", "type", "children", "components", "item", "ref", "active" };

        /// <summary>
        /// Static and shared by all builders. Lookups are locked. The key joins the base type's
        /// name with the looked-up name, so the same name can resolve differently for UINode and
        /// for Component.
        /// </summary>
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        private readonly UIConfig config_;
        /// <summary>
        /// Keyed by file rather than layout name, so two shared names that map to one file parse it
        /// only once per builder.
        /// </summary>
        private readonly Dictionary<string, JObject> cache_ = new Dictionary<string, JObject>();
        /// <summary>
        /// Set only for the duration of a Build; Apply adds to it, so Apply must run inside a
        /// Build.
        /// </summary>
        private List<PendingRef> pending_;

        public UILayoutBuilder(UIConfig config)
        {
            // A null config falls back to a default UIConfig, so config_ is never null afterwards.
            config_ = config ?? new UIConfig();
        }

        /// <summary>The file a layout name stands for: a shared name, or the file itself.</summary>
        public string FileOf(string name)
        {
            // For example, a shared entry mapping "header" to "common_header" turns the name
            // "header" into "common_header"; a name with no shared entry is used as the file name
            // unchanged.
            string file;
            if (config_.shared != null && config_.shared.TryGetValue(name, out file))
            {
                return file;
            }
            return name;
        }

        /// <summary>The layout's JSON, or null (logged) when there is no such layout.</summary>
        public JObject Load(string name)
        {
            string file = FileOf(name);
            JObject json;
            if (cache_.TryGetValue(file, out json))
            {
                return json;
            }
            // An empty layoutFolder means the default folder "ui".
            string folder = string.IsNullOrEmpty(config_.layoutFolder) ? "ui" : config_.layoutFolder;
            string text = FC.Assets.LoadText(folder + "/" + file);
            if (text == null)
            {
                FC.Debug.LogError("UI layout '{0}' not found (Resources/{1}/{2}.json)", name, folder, file);
                return null;
            }
            try
            {
                // Unreadable JSON is logged and not cached, so every later Load of that file
                // parses it again and logs again.
                json = JObject.Parse(text);
            }
            catch (Exception e)
            {
                FC.Debug.LogError("UI layout '{0}' is not valid JSON: {1}", file, e.Message);
                return null;
            }
            cache_[file] = json;
            return json;
        }

        /// <summary>
        /// Builds a layout under parent, inactive; rootName (when given) names its root. A screen's
        /// root is a UIScreen the size of the screen that takes no touch unless its layout says so.
        /// </summary>
        public UINode Build(string name, Transform parent, string rootName, bool asScreen)
        {
            JObject json = Load(name);
            if (json == null)
            {
                return null;
            }
            // Saves the list of any Build already running, so a Build that starts during another
            // keeps its own pending references and the outer list is restored at the end.
            List<PendingRef> outer = pending_;
            pending_ = new List<PendingRef>();
            GameObject go = new GameObject(rootName ?? IdOf(json, name));
            // The root is inactive before any component is added. Unity does not run Awake or
            // OnEnable on its scripts until the caller activates the tree.
            go.SetActive(false);
            if (parent != null)
            {
                // Passing false keeps the local position, rotation and scale instead of keeping
                // the world pose.
                go.transform.SetParent(parent, false);
            }
            UINode node = BuildInto(json, go, asScreen);
            // Runs after the whole tree is built, so a member may name any node under the root,
            // including a later sibling.
            Resolve(node);
            pending_ = outer;
            return node;
        }

        private static string IdOf(JObject json, string fallback)
        {
            JToken id = json["id"];
            // A missing id or one that is not a string, such as a number, falls back to the given
            // name.
            return id != null && id.Type == JTokenType.String ? (string)id : fallback;
        }

        private UINode BuildInto(JObject json, GameObject go, bool asScreen)
        {
            // Without a "type" key, a screen root becomes a UIScreen and every other node a plain
            // UINode.
            string typeName = json["type"] != null ? (string)json["type"] : (asScreen ? "UIScreen" : "UINode");
            Type type = ResolveType(typeName, typeof(UINode));
            if (type == null)
            {
                FC.Debug.LogError("UI layout: node '{0}' has unknown type '{1}'", go.name, typeName);
                type = asScreen ? typeof(UIScreen) : typeof(UINode);
            }
            // A screen root is always a UIScreen, so "type": "UINode" on a screen's root still
            // yields a UIScreen.
            if (asScreen && !typeof(UIScreen).IsAssignableFrom(type))
            {
                type = typeof(UIScreen);
            }
            UINode node = (UINode)go.AddComponent(type);
            if (asScreen)
            {
                // Set before the layout's own keys are applied, so "click": true or a "size" key
                // in the layout overrides these defaults.
                node.click = false;
                node.size = UIManager.ScreenSize;
            }
            foreach (JProperty p in json.Properties())
            {
                if (IsReserved(p.Name))
                {
                    continue;
                }
                // Properties are applied before the reference, components and children exist;
                // members naming nodes are queued and set later.
                Apply(node, p.Name, p.Value);
            }

            JToken refName = json["ref"];
            if (refName != null)
            {
                BuildReference(node, refName);
            }

            JArray components = json["components"] as JArray;
            if (components != null)
            {
                foreach (JToken c in components)
                {
                    AddComponent(go, c);
                }
            }

            JArray children = json["children"] as JArray;
            if (children != null)
            {
                foreach (JToken c in children)
                {
                    JObject childJson = c as JObject;
                    if (childJson == null)
                    {
                        // A children entry that is not a JSON object is skipped without a log.
                        continue;
                    }
                    GameObject child = new GameObject(IdOf(childJson, "node"));
                    child.transform.SetParent(go.transform, false);
                    BuildInto(childJson, child, false);
                    JToken active = childJson["active"];
                    // Hides the child only after its whole subtree is built; only an explicit
                    // false hides it, and the root's own "active" key is never read.
                    if (active != null && active.Type == JTokenType.Boolean && !(bool)active)
                    {
                        child.SetActive(false);
                    }
                }
            }

            JToken item = json["item"];
            if (item != null)
            {
                BuildTemplate(node, item);
            }
            return node;
        }

        private void BuildReference(UINode node, JToken refName)
        {
            UIReference reference = node as UIReference;
            // A string ref loads that layout through FileOf and the cache; an inline object is
            // used as it is, and any other value counts as missing.
            JObject sub = refName.Type == JTokenType.String ? Load((string)refName) : refName as JObject;
            if (reference == null || sub == null)
            {
                FC.Debug.LogError("UI layout: node '{0}' has a ref but is not a UIReference, or the ref is missing", node.id);
                return;
            }
            // The instance is named after the sub-layout's id, otherwise after the referenced
            // layout's name, otherwise "ref".
            GameObject go = new GameObject(IdOf(sub, refName.Type == JTokenType.String ? (string)refName : "ref"));
            go.transform.SetParent(node.transform, false);
            reference.SetInstance(BuildInto(sub, go, false));
            JToken active = sub["active"];
            if (active != null && active.Type == JTokenType.Boolean && !(bool)active)
            {
                go.SetActive(false);
            }
        }

        private void BuildTemplate(UINode node, JToken item)
        {
            UIListBase list = node as UIListBase;
            // Like ref, the item is either a layout name or an inline object.
            JObject template = item.Type == JTokenType.String ? Load((string)item) : item as JObject;
            if (list == null || template == null)
            {
                FC.Debug.LogError("UI layout: node '{0}' has an item but is not a list, or the item is missing", node.id);
                return;
            }
            GameObject go = new GameObject(IdOf(template, "item"));
            go.transform.SetParent(node.transform, false);
            // The template is always inactive, so it is never shown as part of the list itself.
            go.SetActive(false);
            list.SetTemplate(BuildInto(template, go, false));
        }

        private void AddComponent(GameObject go, JToken spec)
        {
            JObject json = spec as JObject;
            // The spec is either a bare type name or an object whose "type" key names the type. A
            // missing "type" gives null, which ResolveType rejects and which is logged below.
            string typeName = json != null ? (string)json["type"] : (string)spec;
            Type type = ResolveType(typeName, typeof(Component));
            if (type == null)
            {
                FC.Debug.LogError("UI layout: node '{0}' has unknown component '{1}'", go.name, typeName);
                return;
            }
            // Reuses a component of that type that is already present, for example one added by an
            // earlier entry, so its keys go onto that same instance.
            Component c = go.GetComponent(type);
            if (c == null)
            {
                c = go.AddComponent(type);
            }
            // A tweener starts switched off, though an "enabled": true key applied below turns it
            // on again.
            if (c is UITweener)
            {
                ((Behaviour)c).enabled = false;
            }
            if (json == null)
            {
                return;
            }
            foreach (JProperty p in json.Properties())
            {
                // Only "type" and comment keys are skipped here; "id", "active" and the other
                // reserved words are applied as members of the component.
                if (p.Name != "type" && !p.Name.StartsWith("//") && !p.Name.StartsWith("_"))
                {
                    Apply(c, p.Name, p.Value);
                }
            }
        }

        private static bool IsReserved(string key)
        {
            if (key.StartsWith("//") || key.StartsWith("_"))
            {
                return true;
            }
            return Array.IndexOf(Reserved, key) >= 0;
        }

        /// <summary>Sets the public field or property key of target to the JSON value.</summary>
        private void Apply(object target, string key, JToken value)
        {
            Type type = target.GetType();
            PropertyInfo prop = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
            FieldInfo field = prop == null ? type.GetField(key, BindingFlags.Public | BindingFlags.Instance) : null;
            // A property is used when it exists; a field is looked up only when there is no
            // property. A read-only property is logged and skipped.
            if ((prop == null || !prop.CanWrite || prop.GetSetMethod() == null) && field == null)
            {
                FC.Debug.LogWarning("UI layout: {0} '{1}' has no settable member '{2}'", type.Name,
                    target is Component ? ((Component)target).gameObject.name : "?", key);
                return;
            }
            Type memberType = prop != null ? prop.PropertyType : field.FieldType;
            MemberInfo member = prop != null ? (MemberInfo)prop : field;
            // A string given for a GameObject or Component member is taken as a node id, for
            // example "eventHandler": "Panel", and is queued for Resolve. A non-string value goes
            // through Convert instead.
            if (value.Type == JTokenType.String && IsObjectReference(memberType))
            {
                PendingRef r = new PendingRef();
                r.target = target;
                r.member = member;
                r.type = memberType;
                r.id = (string)value;
                pending_.Add(r);
                return;
            }
            object converted;
            // A value that cannot be converted is logged, and the member keeps its current value.
            try
            {
                converted = Convert(value, memberType);
            }
            catch (Exception e)
            {
                FC.Debug.LogWarning("UI layout: cannot set {0}.{1} from {2}: {3}", type.Name, key, value.ToString(Newtonsoft.Json.Formatting.None), e.Message);
                return;
            }
            Set(target, member, converted);
        }

        private static void Set(object target, MemberInfo member, object value)
        {
            PropertyInfo prop = member as PropertyInfo;
            if (prop != null)
            {
                prop.SetValue(target, value, null);
            }
            else
            {
                ((FieldInfo)member).SetValue(target, value);
            }
        }

        private static bool IsObjectReference(Type t)
        {
            // True for GameObject and any Component, which includes every UINode type.
            return typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t);
        }

        /// <summary>Points members that name a node ("eventHandler": "Panel") at it, once the tree is built.</summary>
        private void Resolve(UINode root)
        {
            foreach (PendingRef r in pending_)
            {
                // The id is looked up under the root being built by GetUINode.
                UINode node = root.GetUINode(r.id);
                object value = null;
                if (node != null)
                {
                    // A GameObject member gets the node's object, and a member of a type the node
                    // has gets the node itself. Any other component type is searched among the
                    // components on the node's GameObject.
                    if (r.type == typeof(GameObject))
                    {
                        value = node.gameObject;
                    }
                    else if (r.type.IsInstanceOfType(node))
                    {
                        value = node;
                    }
                    else
                    {
                        value = node.GetComponent(r.type);
                    }
                }
                // An id that matches no node or no component of the member's type is logged and
                // leaves the member unchanged.
                if (value == null)
                {
                    FC.Debug.LogWarning("UI layout: '{0}' names no node of type {1} under '{2}'", r.id, r.type.Name, root.id);
                    continue;
                }
                Set(r.target, r.member, value);
            }
            pending_.Clear();
        }

        /// <summary>A JSON value as the type: vectors and colours are arrays of numbers, enums their names.</summary>
        internal static object Convert(JToken value, Type type)
        {
            if (type == typeof(Vector2))
            {
                // Missing array entries stay 0 and extra ones are ignored, so [5] gives (5, 0).
                float[] v = Floats(value, 2);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Floats(value, 3);
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Vector4))
            {
                float[] v = Floats(value, 4);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Color))
            {
                // A string is read as hex, as in "#FF8000"; anything else must be an array, or
                // Floats throws.
                if (value.Type == JTokenType.String)
                {
                    return HexColor((string)value);
                }
                float[] v = Floats(value, 4);
                // With fewer than four numbers the alpha is 1, so [1, 0, 0] gives opaque red (1,
                // 0, 0, 1).
                if (((JArray)value).Count < 4)
                {
                    v[3] = 1f;
                }
                return new Color(v[0], v[1], v[2], v[3]);
            }
            if (type.IsEnum)
            {
                // An enum name is matched case-insensitively; a number is cast to int and taken as
                // the enum's value.
                return value.Type == JTokenType.String ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, (int)value);
            }
            if (type == typeof(UISpriteSliced.SliceData) && value.Type == JTokenType.String)
            {
                return new UISpriteSliced.SliceData((string)value);
            }
            // Every other type, such as numbers, strings and bools, goes through Json.NET's
            // ToObject.
            return value.ToObject(type);
        }

        private static float[] Floats(JToken value, int n)
        {
            JArray array = value as JArray;
            if (array == null)
            {
                // Apply catches this and logs a warning, so a non-array value leaves the member
                // unchanged.
                throw new FormatException("expected an array of " + n + " numbers");
            }
            float[] v = new float[n];
            for (int i = 0; i < n && i < array.Count; i++)
            {
                // An element that is not a number makes the cast throw, and Apply catches that
                // too.
                v[i] = (float)array[i];
            }
            return v;
        }

        private static Color HexColor(string hex)
        {
            string h = hex.TrimStart('#');
            float[] c = { 1f, 1f, 1f, 1f };
            // Reads hex pairs as red, green, blue and then alpha, each divided by 255; a missing
            // channel stays 1. For example, "#FF8000" gives red 1, green 128/255 ≈ 0.502, blue 0
            // and alpha 1. A trailing odd digit is ignored, and bad digits make int.Parse throw,
            // which Apply catches.
            for (int i = 0; i < 4 && i * 2 + 2 <= h.Length; i++)
            {
                c[i] = int.Parse(h.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
            }
            return new Color(c[0], c[1], c[2], c[3]);
        }

        /// <summary>A type by name: FC.UI's own first, then any loaded type of that name or full name.</summary>
        internal static Type ResolveType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = baseType.Name + ":" + name;
            Type found;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            // A type in FC.UI is checked first, but it is used only when it derives from the base
            // type; otherwise every assembly is searched.
            found = typeof(UINode).Assembly.GetType("FC.UI." + name);
            if (found == null || !baseType.IsAssignableFrom(found))
            {
                found = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // On a partial load failure the types that did load are still searched;
                        // the null entries are skipped below.
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t == null || t.IsAbstract || !baseType.IsAssignableFrom(t))
                        {
                            continue;
                        }
                        // A full-name match wins at once. A short-name match is kept only if it is
                        // the first one found, and the search goes on in case a full-name match
                        // turns up later.
                        if (t.FullName == name)
                        {
                            found = t;
                            break;
                        }
                        if (found == null && t.Name == name)
                        {
                            found = t;
                        }
                    }
                    if (found != null && found.FullName == name)
                    {
                        break;
                    }
                }
            }
            // A failed lookup is not cached, so every later lookup of an unknown name scans all
            // assemblies again.
            if (found != null)
            {
                lock (typeCache)
                {
                    typeCache[key] = found;
                }
            }
            return found;
        }
    }
}
