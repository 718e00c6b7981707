using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A node that shows a line of text. SetData shows the value as text.
    /// </summary>
    public class UILabel : UIWidget
    {
        /// <summary>Gives the font to use where the default font lacks glyphs (set by the app).</summary>
        public static Func<bool, Font> fontPatchAction;

        /// <summary>Width in pixels of one character of text, for printedSize.</summary>
        public float charWidth = 10f;

        private string text_ = string.Empty;
        private Font font_;

        public virtual string text
        {
            get { return text_; }
            set { text_ = value ?? string.Empty; }
        }

        /// <summary>The UI settings (named colours) the label takes its colours from.</summary>
        public UISetting setting
        {
            get { return UISetting.current; }
        }

        public Font font
        {
            get { return font_; }
            set { font_ = value; }
        }

        /// <summary>The size the text takes when printed on one line.</summary>
        public Vector2 printedSize
        {
            get
            {
                float lineHeight = size.y > 0f ? size.y : charWidth * 2f;
                return new Vector2(text_.Length * charWidth, text_.Length == 0 ? 0f : lineHeight);
            }
        }

        public override void SetData(object data)
        {
            text = ToText(data);
        }

        /// <summary>Takes the patched font when the app gives one.</summary>
        public void ResetFont()
        {
            if (fontPatchAction != null)
            {
                font_ = fontPatchAction(true);
            }
        }

        /// <summary>The text a value shows as: strings as they are, numbers in invariant form.</summary>
        public static string ToText(object data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            JValue value = data as JValue;
            if (value != null)
            {
                data = value.Value;
                if (data == null)
                {
                    return string.Empty;
                }
            }
            IFormattable formattable = data as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return data.ToString();
        }
    }
}
