using System;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A node that shows a texture; SetOTAData loads it from the downloaded art by path.
    /// </summary>
    public class UITexture : UIWidget
    {
        private Texture2D texture_;
        private string path_;

        public Texture2D texture
        {
            get { return texture_; }
            set { texture_ = value; }
        }

        /// <summary>The art path last loaded.</summary>
        public string otaPath
        {
            get { return path_; }
        }

        /// <summary>Loads the texture at the art path (a blank placeholder here).</summary>
        public void SetOTAData(string path, string extra = null)
        {
            path_ = path;
            texture_ = string.IsNullOrEmpty(path) ? null : FC.Assets.Load<Texture2D>(path);
        }

        /// <summary>A path loads that texture.</summary>
        public override void SetData(object data)
        {
            SetOTAData(UILabel.ToText(data));
        }
    }

    /// <summary>
    /// A node that shows one sprite.
    /// </summary>
    public class UISprite : UIWidget
    {
        private string spriteName_;

        public string spriteName
        {
            get { return spriteName_; }
            set { spriteName_ = value; }
        }

        public override void SetData(object data)
        {
            spriteName_ = UILabel.ToText(data);
        }
    }

    /// <summary>
    /// A node that shows a sprite of an atlas, chosen by name; SetData sets the name.
    /// </summary>
    public class UISpriteAtlas : UISprite
    {
        private string atlasName_;

        public string atlasName
        {
            get { return atlasName_; }
            set { atlasName_ = value; }
        }
    }

    /// <summary>
    /// A node that shows a sprite of one of several atlases, chosen by atlas name and sprite name.
    /// </summary>
    public class UISpriteAtlasGroup : UISpriteAtlas
    {
        /// <summary>Whether the current atlas has the sprite; the art holds every sprite it is asked for.</summary>
        public bool HasSprite(string name)
        {
            return !string.IsNullOrEmpty(name);
        }
    }

    /// <summary>
    /// A node drawn with a nine-sliced sprite.
    /// </summary>
    public class UISpriteSliced : UIWidget
    {
        /// <summary>The sprite a sliced node is drawn with.</summary>
        [Serializable]
        public class SliceData
        {
            public string spriteName;

            public SliceData()
            {
            }

            public SliceData(string spriteName)
            {
                this.spriteName = spriteName;
            }
        }

        private SliceData slicedData_ = new SliceData();

        public SliceData slicedData
        {
            get { return slicedData_; }
            set { slicedData_ = value; }
        }

        public override void SetData(object data)
        {
            slicedData_ = new SliceData(UILabel.ToText(data));
        }
    }

    /// <summary>
    /// A sliced sprite button with a look per state; SetChecked shows it pressed or normal.
    /// </summary>
    public class UIButtonSliced : UISpriteSliced
    {
        public SliceData normalSliceData = new SliceData("normal");
        public SliceData pressSliceData = new SliceData("press");
        public SliceData hoverSliceData = new SliceData("hover");
        public SliceData disableSliceData = new SliceData("disable");

        /// <summary>Keeps the disabled look whatever the state.</summary>
        public bool lockDisable;

        private bool checked_;

        public bool isChecked
        {
            get { return checked_; }
        }

        public void SetChecked(bool value)
        {
            checked_ = value;
            if (!lockDisable)
            {
                slicedData = value ? pressSliceData : normalSliceData;
            }
        }
    }

    /// <summary>
    /// A button drawn with a sprite per state (names of sprites).
    /// </summary>
    public class UIButton : UIWidget
    {
        public string sprite = "normal";
        public string pressedSprite = "pressed";
        public string hoverSprite = "hover";
        public string disabledSprite = "disabled";
    }

    /// <summary>
    /// A box that a touch checks and unchecks. Boxes of one screen that share a group name are a
    /// radio group: a touch checks its box and unchecks the others of the group.
    /// </summary>
    public class UICheckBox : UIWidget
    {
        public bool isChecked;

        /// <summary>The radio group's name; empty for a box of its own.</summary>
        public string group = string.Empty;

        private void OnClick()
        {
            if (string.IsNullOrEmpty(group))
            {
                isChecked = !isChecked;
                return;
            }
            UIScreen screen = GetComponentInParent<UIScreen>();
            Transform root = screen != null ? screen.transform : transform.root;
            foreach (UICheckBox box in root.GetComponentsInChildren<UICheckBox>(true))
            {
                if (box.group == group)
                {
                    box.isChecked = false;
                }
            }
            isChecked = true;
        }

        public override void SetData(object data)
        {
            isChecked = data is bool ? (bool)data : DS.DataStore.Convert<bool>(data);
        }
    }

    /// <summary>
    /// A bar filled from 0 to 1; SetData takes the fill.
    /// </summary>
    public class UIProgressBar : UIWidget
    {
        private float progress_;

        public float progress
        {
            get { return progress_; }
        }

        public void SetProgress(float value)
        {
            progress_ = Mathf.Clamp01(value);
        }

        public override void SetData(object data)
        {
            SetProgress(DS.DataStore.Convert<float>(data));
        }
    }

    /// <summary>
    /// A node that hosts an object of its own (a 3D figure or an effect).
    /// </summary>
    public class UIVehicle : UINode
    {
        private GameObject instance_;

        public GameObject instance
        {
            get { return instance_; }
            set
            {
                instance_ = value;
                if (value != null)
                {
                    value.transform.SetParent(transform, false);
                }
            }
        }
    }

    /// <summary>
    /// A node that shows a 3-D effect; the effect is art, so nothing is loaded or drawn.
    /// </summary>
    public class UI3DEffectLoader : UIWidget
    {
    }
}
