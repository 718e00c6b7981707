using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// The root node of a screen, built from its layout by the ScreensManager. Its id is the
    /// screen's name and its layer the screen layer of the group it is pushed in.
    /// </summary>
    public class UIScreen : UINode
    {
        /// <summary>Device pixels per UI pixel.</summary>
        public static float PixelDensity = 1f;

        /// <summary>The group the screen is pushed in, or -1 while it is in none.</summary>
        public int group
        {
            get { return group_; }
            internal set { group_ = value; }
        }

        private int group_ = -1;
    }

    /// <summary>
    /// A node that draws something (label, sprite, texture...).
    /// </summary>
    public class UIWidget : UINode
    {
    }
}
