using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Turns the touch messages a node's GameObject gets (OnClick, OnSubmit, OnDrag...) into
    /// calls of the delegates set on it, each with the GameObject. Get adds one to a GameObject
    /// once and returns it after that.
    /// </summary>
    public class UIEventListener : MonoBehaviour
    {
        public delegate void VoidDelegate(GameObject go);
        public delegate void BoolDelegate(GameObject go, bool state);
        public delegate void FloatDelegate(GameObject go, float delta);
        public delegate void VectorDelegate(Vector2 delta);
        public delegate void StringDelegate(string param);

        /// <summary>Whatever the code wants to find again in its handler.</summary>
        public object parameter;

        public VoidDelegate onClick;
        public VoidDelegate onDoubleClick;
        public VoidDelegate onSubmit;
        public BoolDelegate onPress;
        public BoolDelegate onSelect;
        public VectorDelegate onDrag1;
        public FloatDelegate onEnlager;
        public FloatDelegate onLessen;
        public StringDelegate onAnimationEnd;

        public static UIEventListener Get(GameObject go)
        {
            UIEventListener listener = go.GetComponent<UIEventListener>();
            if (listener == null)
            {
                listener = go.AddComponent<UIEventListener>();
            }
            return listener;
        }

        /// <summary>Removes every delegate.</summary>
        public void ClearAll()
        {
            onClick = null;
            onDoubleClick = null;
            onSubmit = null;
            onPress = null;
            onSelect = null;
            onDrag1 = null;
            onEnlager = null;
            onLessen = null;
            onAnimationEnd = null;
        }

        private void OnClick()
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }

        private void OnDoubleClick()
        {
            if (onDoubleClick != null)
            {
                onDoubleClick(gameObject);
            }
        }

        private void OnSubmit()
        {
            if (onSubmit != null)
            {
                onSubmit(gameObject);
            }
        }

        private void OnPress(bool pressed)
        {
            if (onPress != null)
            {
                onPress(gameObject, pressed);
            }
        }

        private void OnSelect(bool selected)
        {
            if (onSelect != null)
            {
                onSelect(gameObject, selected);
            }
        }

        private void OnDrag(Vector2 delta)
        {
            if (onDrag1 != null)
            {
                onDrag1(delta);
            }
        }

        /// <summary>Pinch outwards (sent to UICamera.scaleEventObject).</summary>
        private void OnEnlager(float delta)
        {
            if (onEnlager != null)
            {
                onEnlager(gameObject, delta);
            }
        }

        /// <summary>Pinch inwards (sent to UICamera.scaleEventObject).</summary>
        private void OnLessen(float delta)
        {
            if (onLessen != null)
            {
                onLessen(gameObject, delta);
            }
        }

        /// <summary>An animation on the object reached an event (or its end).</summary>
        private void OnAnimationEnd(string param)
        {
            if (onAnimationEnd != null)
            {
                onAnimationEnd(param);
            }
        }
    }

    /// <summary>
    /// The UI camera: the touch screen's events go to the object touched and to
    /// genericEventHandler. selectedObject is the object with the keyboard focus (an input);
    /// scaleEventObject gets pinches; lastTouchPosition is where the last touch was, in UI root
    /// coordinates (the world space of the UI: origin top-left, y down, pixels).
    /// </summary>
    public class UICamera : MonoBehaviour
    {
        public enum EventType
        {
            UI_3D,
            World_3D,
            UI_2D,
            World_2D
        }

        public EventType eventType = EventType.UI_3D;

        public static GameObject genericEventHandler;
        public static GameObject scaleEventObject;
        public static Vector2 lastTouchPosition;

        private static GameObject selected_;

        /// <summary>The object with the focus; setting it sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
        public static GameObject selectedObject
        {
            get { return selected_; }
            set
            {
                if (selected_ == value)
                {
                    return;
                }
                GameObject old = selected_;
                selected_ = value;
                if (old != null)
                {
                    old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                }
                if (value != null)
                {
                    value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
