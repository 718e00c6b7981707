using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Builds screens from their layouts and shows them in groups. Every screen is a GameObject
    /// tree under the one "UI Root" object. A screen is pushed into a numbered group: a higher
    /// group shows above a lower one, and in a group the screen pushed last is on top. A screen's
    /// layer is group * 1000 + 100 * its place in the group, and node layers add to it.
    /// A screen taken out of its group is deactivated, not destroyed (DestroyScreen does that).
    /// </summary>
    public class ScreensManager
    {
        private const int GroupSpan = 1000;
        private const int PlaceSpan = 100;

        private static ScreensManager instance_;

        private readonly UIConfig config_;
        private readonly UILayoutBuilder builder_;
        private readonly GameObject root_;
        private readonly SortedDictionary<int, List<UIScreen>> groups_ = new SortedDictionary<int, List<UIScreen>>();

        public ScreensManager(UIConfig config)
        {
            config_ = config ?? new UIConfig();
            builder_ = new UILayoutBuilder(config_);
            root_ = new GameObject("UI Root");

            UISetting setting = new UISetting();
            if (config_.colors != null)
            {
                foreach (KeyValuePair<string, float[]> c in config_.colors)
                {
                    float[] v = c.Value ?? new float[0];
                    setting.SetColor(c.Key, new Color(v.Length > 0 ? v[0] : 1f, v.Length > 1 ? v[1] : 1f,
                                                      v.Length > 2 ? v[2] : 1f, v.Length > 3 ? v[3] : 1f));
                }
            }
            UISetting.current = setting;
            instance_ = this;
        }

        /// <summary>The manager made last (the one the touch stand-in works on).</summary>
        public static ScreensManager Instance
        {
            get { return instance_; }
        }

        /// <summary>The GameObject every screen lies under.</summary>
        public GameObject uiRoot
        {
            get { return root_; }
        }

        /// <summary>
        /// Builds the screen of that name from its layout, inactive and in no group; null (and an
        /// error in the log) when the name is unknown.
        /// </summary>
        public UIScreen CreateScreen(string name)
        {
            string file;
            if (name == null || config_.screens == null || !config_.screens.TryGetValue(name, out file))
            {
                FC.Debug.LogError("CreateScreen: no screen named '{0}' in UIConfig", name);
                return null;
            }
            UIScreen screen = builder_.Build(file, root_.transform, name, true) as UIScreen;
            if (screen == null)
            {
                FC.Debug.LogError("CreateScreen: screen '{0}' could not be built from '{1}'", name, file);
            }
            return screen;
        }

        /// <summary>True when there is a layout of that name (a shared name or a file in the layout folder).</summary>
        public bool HasLayout(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            string folder = string.IsNullOrEmpty(config_.layoutFolder) ? "ui" : config_.layoutFolder;
            return FC.Assets.LoadText(folder + "/" + builder_.FileOf(name)) != null;
        }

        /// <summary>Builds a layout (a sub-layout or item) by name under parent, inactive.</summary>
        public UINode CreateLayout(string name, Transform parent)
        {
            return builder_.Build(name, parent, null, false);
        }

        /// <summary>
        /// Shows the screen on top of the group (taking it out of the one it was in). A screen that
        /// UIConfig.groups gives a group of its own goes to that group.
        /// </summary>
        public void PushScreen(UIScreen screen, int group)
        {
            if (screen == null)
            {
                return;
            }
            int fixedGroup;
            if (config_.groups != null && config_.groups.TryGetValue(screen.id, out fixedGroup))
            {
                group = fixedGroup;
            }
            TakeOut(screen);
            List<UIScreen> list = Group(group, true);
            list.Add(screen);
            screen.group = group;
            if (screen.transform.parent != root_.transform)
            {
                screen.transform.SetParent(root_.transform, false);
            }
            Relayer(group);
            screen.gameObject.SetActive(true);
        }

        /// <summary>Takes the group's top screen out and deactivates it.</summary>
        public void PopScreen(int group)
        {
            List<UIScreen> list = Group(group, false);
            if (list == null || list.Count == 0)
            {
                return;
            }
            UIScreen top = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            Hide(top);
        }

        /// <summary>Takes the topmost screen of that name out of the group and deactivates it.</summary>
        public void RemoveScreen(string name, int group)
        {
            List<UIScreen> list = Group(group, false);
            if (list == null)
            {
                return;
            }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] != null && list[i].id == name)
                {
                    UIScreen screen = list[i];
                    list.RemoveAt(i);
                    Hide(screen);
                    Relayer(group);
                    return;
                }
            }
        }

        /// <summary>Takes the screen out of its group and deactivates it.</summary>
        public void RemoveScreen(UIScreen screen)
        {
            if (screen == null)
            {
                return;
            }
            TakeOut(screen);
            Hide(screen);
        }

        /// <summary>Takes every screen of the group out and deactivates them.</summary>
        public void ClearScreenGroup(int group)
        {
            List<UIScreen> list = Group(group, false);
            if (list == null)
            {
                return;
            }
            UIScreen[] screens = list.ToArray();
            list.Clear();
            foreach (UIScreen screen in screens)
            {
                Hide(screen);
            }
        }

        /// <summary>Takes the screen out of its group and destroys it.</summary>
        public void DestroyScreen(UIScreen screen)
        {
            if (screen == null)
            {
                return;
            }
            RemoveScreen(screen);
            UIDataLink.ReleaseAll(screen.gameObject);
            screen.transform.SetParent(null, false);
            Object.Destroy(screen.gameObject);
        }

        /// <summary>
        /// A node of the screens in groups, searched top screen first (shown screens before
        /// hidden ones). "A:B:C" finds A, then B under it, then C under that; "List[i]" is item i
        /// of the list node List.
        /// </summary>
        public UINode GetUINode(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] steps = path.Split(':');
            UINode node = null;
            foreach (UIScreen screen in ScreensInGroups(true))
            {
                node = screen.GetUINode(steps[0]);
                if (node != null)
                {
                    break;
                }
            }
            for (int i = 1; i < steps.Length && node != null; i++)
            {
                node = node.GetUINode(steps[i]);
            }
            return node;
        }

        /// <summary>A node ("A:B" paths too) of the topmost screen of that name in the groups.</summary>
        public UINode GetUINode(string screenName, string path)
        {
            foreach (UIScreen screen in ScreensInGroups(true))
            {
                if (screen.id != screenName)
                {
                    continue;
                }
                UINode node = screen;
                foreach (string step in (path ?? string.Empty).Split(':'))
                {
                    if (node == null)
                    {
                        break;
                    }
                    node = node.GetUINode(step);
                }
                return node;
            }
            return null;
        }

        /// <summary>The screens in groups whose GameObject is active, top first.</summary>
        public List<UIScreen> VisibleScreens()
        {
            List<UIScreen> visible = new List<UIScreen>();
            foreach (UIScreen screen in ScreensInGroups(false))
            {
                if (screen.gameObject.activeInHierarchy)
                {
                    visible.Add(screen);
                }
            }
            return visible;
        }

        /// <summary>Whether the screen is in a group.</summary>
        public bool IsInGroup(UIScreen screen)
        {
            return GroupOf(screen) >= 0;
        }

        /// <summary>The group the screen is in, or -1.</summary>
        public int GroupOf(UIScreen screen)
        {
            foreach (KeyValuePair<int, List<UIScreen>> g in groups_)
            {
                if (g.Value.Contains(screen))
                {
                    return g.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// What the player sees: each visible screen, top first, then its shown nodes by name,
        /// indented by depth, with the text of those that show one (labels, inputs). Items of a
        /// list are marked with their index.
        /// </summary>
        public string Describe()
        {
            StringBuilder text = new StringBuilder();
            foreach (UIScreen screen in VisibleScreens())
            {
                text.Append("[").Append(screen.id).Append("] group ").Append(GroupOf(screen)).AppendLine();
                foreach (Transform child in screen.transform)
                {
                    DescribeNode(text, child, 1, null);
                }
            }
            return text.ToString();
        }

        private static void DescribeNode(StringBuilder text, Transform t, int depth, string mark)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            UINode node = go.GetComponent<UINode>();
            int childDepth = depth;
            if (node != null)
            {
                if (!node.enabled || node.scaleSize == Vector2.zero)
                {
                    return;
                }
                text.Append(' ', depth * 2);
                if (mark != null)
                {
                    text.Append(mark).Append(' ');
                }
                text.Append(go.name);
                UICheckBox box = node as UICheckBox;
                if (box != null)
                {
                    text.Append(box.isChecked ? " [x]" : " [ ]");
                }
                string shown = TextOf(go);
                if (!string.IsNullOrEmpty(shown))
                {
                    text.Append(": \"").Append(shown.Replace("\n", "\\n")).Append('"');
                }
                text.AppendLine();
                childDepth = depth + 1;
            }
            UIListBase list = node as UIListBase;
            if (list != null)
            {
                List<UINode> items = list.GetChilds();
                foreach (Transform child in t)
                {
                    UINode item = child.GetComponent<UINode>();
                    int index = item != null ? items.IndexOf(item) : -1;
                    DescribeNode(text, child, childDepth, index >= 0 ? "#" + index : null);
                }
                return;
            }
            foreach (Transform child in t)
            {
                DescribeNode(text, child, childDepth, null);
            }
        }

        /// <summary>The text a GameObject shows: an input's value, else a label's text.</summary>
        internal static string TextOf(GameObject go)
        {
            UIInput input = go.GetComponent<UIInput>();
            if (input != null && !string.IsNullOrEmpty(input.value))
            {
                return input.value;
            }
            UILabel label = go.GetComponent<UILabel>();
            return label != null ? label.text : null;
        }

        /// <summary>The screens in groups, top first; with hiddenLast, shown ones before hidden ones.</summary>
        internal List<UIScreen> ScreensInGroups(bool hiddenLast)
        {
            List<UIScreen> all = new List<UIScreen>();
            List<int> keys = new List<int>(groups_.Keys);
            for (int k = keys.Count - 1; k >= 0; k--)
            {
                List<UIScreen> list = groups_[keys[k]];
                list.RemoveAll(delegate(UIScreen s) { return s == null; });
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    all.Add(list[i]);
                }
            }
            if (hiddenLast)
            {
                List<UIScreen> shown = all.FindAll(delegate(UIScreen s) { return s.gameObject.activeInHierarchy; });
                shown.AddRange(all.FindAll(delegate(UIScreen s) { return !s.gameObject.activeInHierarchy; }));
                return shown;
            }
            return all;
        }

        private List<UIScreen> Group(int group, bool create)
        {
            List<UIScreen> list;
            if (!groups_.TryGetValue(group, out list) && create)
            {
                list = new List<UIScreen>();
                groups_[group] = list;
            }
            return list;
        }

        private void TakeOut(UIScreen screen)
        {
            foreach (KeyValuePair<int, List<UIScreen>> g in groups_)
            {
                if (g.Value.Remove(screen))
                {
                    Relayer(g.Key);
                    return;
                }
            }
        }

        private void Relayer(int group)
        {
            List<UIScreen> list = Group(group, false);
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    list[i].layer = group * GroupSpan + i * PlaceSpan;
                }
            }
        }

        private static void Hide(UIScreen screen)
        {
            if (screen == null)
            {
                return;
            }
            screen.group = -1;
            screen.gameObject.SetActive(false);
        }
    }
}
