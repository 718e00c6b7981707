using System.Collections.Generic;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Screen groups. A screen is pushed into a group; a higher group shows above a lower one,
    /// and within a group the screen pushed last is on top. The numbered groups the code uses:
    /// 10 full screens, 15 the side menu, 17 chat, 18 pop-ups, 20 tutorial overlays, 21 loading.
    /// </summary>
    public static class UIScreenIndex
    {
        /// <summary>The full-screen background, below everything.</summary>
        public const int Background = 1;

        /// <summary>Overlays of the tutorial and the content download screen.</summary>
        public const int Tutorial = 20;

        /// <summary>The busy overlay shown while requests are out, above the loading screen.</summary>
        public const int Connecting = 22;

        /// <summary>Error and confirm dialogs, above everything else.</summary>
        public const int Error = 23;
    }

    /// <summary>
    /// Named screen groups (see UIScreenIndex).
    /// </summary>
    public static class ScreenLayers
    {
        public const int FullScreen = 10;
        public const int Window = 18;
    }

    /// <summary>
    /// Names and groups shared by modules.
    /// </summary>
    public static class UIConsts
    {
        public static class Name
        {
            /// <summary>The screen that blocks touches to what lies under a dialog.</summary>
            public const string ScreenMask = "ScreenMask";
        }

        public static class ModuleID
        {
            /// <summary>The mini game's group: above pop-ups, below the tutorial.</summary>
            public const int MINIGAME = 19;
        }
    }

    /// <summary>
    /// Anchors: points of a node as fractions of its size.
    /// </summary>
    public static class UIMath
    {
        public static readonly Vector2 TopLeft = new Vector2(0f, 0f);
        public static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
        public static readonly Vector2 BottomRight = new Vector2(1f, 1f);
    }

    /// <summary>
    /// The UI's view of the device.
    /// </summary>
    public static class UIManager
    {
        /// <summary>The screen's size in UI pixels.</summary>
        public static Vector2 ScreenSize
        {
            get
            {
                float density = UIScreen.PixelDensity > 0f ? UIScreen.PixelDensity : 1f;
                return new Vector2(Screen.width / density, Screen.height / density);
            }
        }
    }

    /// <summary>
    /// The UI's settings: colours by name ("general", "red", "title", "drak"...) from UIConfig.
    /// </summary>
    public class UISetting
    {
        /// <summary>A named colour.</summary>
        public class UIColor
        {
            public string name;
            public Color color;
        }

        private static UISetting current_ = new UISetting();

        private Dictionary<string, UIColor> colors_ = new Dictionary<string, UIColor>();

        /// <summary>The settings of the running UI.</summary>
        public static UISetting current
        {
            get { return current_; }
            internal set { current_ = value ?? new UISetting(); }
        }

        /// <summary>The colour of that name, or null.</summary>
        public UIColor GetUIColor(string name)
        {
            UIColor color;
            return name != null && colors_.TryGetValue(name, out color) ? color : null;
        }

        internal void SetColor(string name, Color color)
        {
            UIColor entry = new UIColor();
            entry.name = name;
            entry.color = color;
            colors_[name] = entry;
        }
    }

    /// <summary>
    /// The UI's configuration (Resources/config/UIConfig.json): which layout file each screen is
    /// built from, the shared sub-layouts that layouts refer to by name, the screens that keep a
    /// group of their own, and the named colours.
    /// Layout files are read from Resources/&lt;layoutFolder&gt;/&lt;file&gt;.json.
    /// </summary>
    public class UIConfig
    {
        /// <summary>Folder of the layouts under Resources.</summary>
        public string layoutFolder = "ui";

        /// <summary>Screen name, exactly as the code passes it to CreateScreen, to layout file.</summary>
        public Dictionary<string, string> screens = new Dictionary<string, string>();

        /// <summary>Sub-layout name (as layouts name it in "ref" and "item") to layout file.</summary>
        public Dictionary<string, string> shared = new Dictionary<string, string>();

        /// <summary>
        /// Screens that always show in one group, whatever group they are pushed with (the
        /// background is pushed with the default group and cleared from UIScreenIndex.Background).
        /// </summary>
        public Dictionary<string, int> groups = new Dictionary<string, int>();

        /// <summary>Named colours, [r, g, b] or [r, g, b, a] from 0 to 1.</summary>
        public Dictionary<string, float[]> colors = new Dictionary<string, float[]>();
    }
}
