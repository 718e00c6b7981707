using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A text box on a node. Typed characters go through onValidate (which may change them, or
    /// refuse them by returning 0) before they join value; the label on the same node shows the
    /// value. Submitting sends OnSubmit to the node.
    /// </summary>
    public class UIInput : MonoBehaviour
    {
        /// <summary>Checks a typed character: the text so far, where it goes, the character; 0 refuses it.</summary>
        public delegate char Validator(string text, int charIndex, char addedChar);

        public Validator onValidate;

        /// <summary>Most characters taken (0: no limit).</summary>
        public int characterLimit;

        private string value_ = string.Empty;

        public string value
        {
            get { return value_; }
            set
            {
                value_ = value ?? string.Empty;
                UILabel label = GetComponent<UILabel>();
                if (label != null)
                {
                    label.text = value_;
                }
            }
        }

        /// <summary>Types the characters one by one, as the keyboard would.</summary>
        internal void Type(string text)
        {
            string current = value_;
            foreach (char c in text ?? string.Empty)
            {
                if (characterLimit > 0 && current.Length >= characterLimit)
                {
                    break;
                }
                char added = onValidate != null ? onValidate(current, current.Length, c) : c;
                if (added != 0)
                {
                    current += added;
                }
            }
            value = current;
        }

        /// <summary>Ends the typing: the node gets OnSubmit.</summary>
        internal void Submit()
        {
            gameObject.SendMessage("OnSubmit", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
