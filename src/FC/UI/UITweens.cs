using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Moves a value of its node from `from` to `to` over duration seconds of frames while the
    /// component is enabled, then disables itself and calls finishedFunction. Play/PlayForward
    /// start it (it starts disabled in a layout unless the layout enables it); from and to are the
    /// node's current value until they are given.
    /// </summary>
    public abstract class UITweener : MonoBehaviour
    {
        public float duration = 1f;

        /// <summary>Called when the tween reaches its end.</summary>
        public Action finishedFunction;

        private float factor_;
        private bool forward_ = true;
        private bool prepared_;

        /// <summary>How far the tween is, 0 (from) to 1 (to); setting it shows that point.</summary>
        public float tweenFactor
        {
            get { return factor_; }
            set
            {
                factor_ = Mathf.Clamp01(value);
                Prepare();
                Sample(factor_);
            }
        }

        public void Play(bool forward = true)
        {
            forward_ = forward;
            Prepare();
            enabled = true;
        }

        public void PlayForward()
        {
            Play(true);
        }

        public void PlayReverse()
        {
            Play(false);
        }

        /// <summary>Goes back to the start of the direction it plays in.</summary>
        public void ResetToBeginning()
        {
            tweenFactor = forward_ ? 0f : 1f;
        }

        private void Update()
        {
            Prepare();
            float step = duration > 0f ? Time.deltaTime / duration : 1f;
            factor_ = Mathf.Clamp01(factor_ + (forward_ ? step : -step));
            Sample(factor_);
            if ((forward_ && factor_ >= 1f) || (!forward_ && factor_ <= 0f))
            {
                enabled = false;
                if (finishedFunction != null)
                {
                    finishedFunction();
                }
            }
        }

        protected UINode Node()
        {
            return GetComponent<UINode>();
        }

        private void Prepare()
        {
            if (!prepared_)
            {
                prepared_ = true;
                Capture();
            }
        }

        /// <summary>Called by subclasses when from or to are set.</summary>
        protected void Given()
        {
            if (!prepared_)
            {
                prepared_ = true;
                Capture();
            }
        }

        /// <summary>Takes the node's current value as from and to where they are not given yet.</summary>
        protected abstract void Capture();

        /// <summary>Applies the value at factor f.</summary>
        protected abstract void Sample(float f);

        /// <summary>Adds (or takes) the tween of type T on go, to run duration seconds from now.</summary>
        protected static T Begin<T>(GameObject go, float duration) where T : UITweener
        {
            T tween = go.GetComponent<T>();
            if (tween == null)
            {
                tween = go.AddComponent<T>();
            }
            tween.Prepare();
            tween.duration = duration;
            tween.forward_ = true;
            tween.factor_ = 0f;
            tween.enabled = true;
            return tween;
        }
    }

    /// <summary>
    /// Tweens the node's scaleSize.
    /// </summary>
    public class UITweenScale : UITweener
    {
        private Vector2 from_;
        private Vector2 to_;
        private bool fromGiven_;
        private bool toGiven_;

        public Vector2 from
        {
            get { return from_; }
            set { Given(); from_ = value; fromGiven_ = true; }
        }

        public Vector2 to
        {
            get { return to_; }
            set { Given(); to_ = value; toGiven_ = true; }
        }

        public static UITweenScale Begin(GameObject go, float duration, Vector2 scale)
        {
            UITweenScale tween = Begin<UITweenScale>(go, duration);
            UINode node = tween.Node();
            tween.from = node != null ? node.scaleSize : Vector2.one;
            tween.to = scale;
            return tween;
        }

        protected override void Capture()
        {
            UINode node = Node();
            Vector2 now = node != null ? node.scaleSize : Vector2.one;
            if (!fromGiven_)
            {
                from_ = now;
            }
            if (!toGiven_)
            {
                to_ = now;
            }
        }

        protected override void Sample(float f)
        {
            UINode node = Node();
            if (node != null)
            {
                node.scaleSize = Vector2.Lerp(from_, to_, f);
            }
        }
    }

    /// <summary>
    /// Tweens the node's place: x, y are position and z, w unifiedPosition.
    /// </summary>
    public class UITweenPosition : UITweener
    {
        private Vector4 from_;
        private Vector4 to_;
        private bool fromGiven_;
        private bool toGiven_;

        public Vector4 from
        {
            get { return from_; }
            set { Given(); from_ = value; fromGiven_ = true; }
        }

        public Vector4 to
        {
            get { return to_; }
            set { Given(); to_ = value; toGiven_ = true; }
        }

        public static UITweenPosition Begin(GameObject go, float duration, Vector4 place)
        {
            UITweenPosition tween = Begin<UITweenPosition>(go, duration);
            tween.from = Current(tween.Node());
            tween.to = place;
            return tween;
        }

        private static Vector4 Current(UINode node)
        {
            if (node == null)
            {
                return Vector4.zero;
            }
            return new Vector4(node.position.x, node.position.y, node.unifiedPosition.x, node.unifiedPosition.y);
        }

        protected override void Capture()
        {
            Vector4 now = Current(Node());
            if (!fromGiven_)
            {
                from_ = now;
            }
            if (!toGiven_)
            {
                to_ = now;
            }
        }

        protected override void Sample(float f)
        {
            UINode node = Node();
            if (node == null)
            {
                return;
            }
            node.position = new Vector2(Mathf.Lerp(from_.x, to_.x, f), Mathf.Lerp(from_.y, to_.y, f));
            node.unifiedPosition = new Vector2(Mathf.Lerp(from_.z, to_.z, f), Mathf.Lerp(from_.w, to_.w, f));
        }
    }

    /// <summary>
    /// Tweens the node's rotation (degrees).
    /// </summary>
    public class UITweenRotation : UITweener
    {
        private float from_;
        private float to_;
        private bool fromGiven_;
        private bool toGiven_;

        public float from
        {
            get { return from_; }
            set { Given(); from_ = value; fromGiven_ = true; }
        }

        public float to
        {
            get { return to_; }
            set { Given(); to_ = value; toGiven_ = true; }
        }

        protected override void Capture()
        {
            UINode node = Node();
            float now = node != null ? node.rotation : 0f;
            if (!fromGiven_)
            {
                from_ = now;
            }
            if (!toGiven_)
            {
                to_ = now;
            }
        }

        protected override void Sample(float f)
        {
            UINode node = Node();
            if (node != null)
            {
                node.rotation = Mathf.Lerp(from_, to_, f);
            }
        }
    }

    /// <summary>
    /// An animation of a node. It plays when its node is shown and when Play is called, takes
    /// length seconds of frames, sends its events in order as OnAnimationEnd(name) spread over
    /// that time, and calls finishFunction at its end. Nothing is drawn.
    /// </summary>
    public class UIAnimation : MonoBehaviour
    {
        public Action finishFunction;

        /// <summary>Names of the animation's events.</summary>
        public string[] events;

        public float length = 0.5f;

        public bool playOnShow = true;

        private float elapsed_ = -1f;
        private int sent_;

        public void Play(bool forward = true)
        {
            elapsed_ = 0f;
            sent_ = 0;
        }

        private void OnEnable()
        {
            if (playOnShow)
            {
                Play(true);
            }
        }

        private void Update()
        {
            if (elapsed_ < 0f)
            {
                return;
            }
            elapsed_ += Time.deltaTime;
            int count = events == null ? 0 : events.Length;
            while (sent_ < count && elapsed_ >= length * (sent_ + 1) / count)
            {
                gameObject.SendMessage("OnAnimationEnd", events[sent_++], SendMessageOptions.DontRequireReceiver);
            }
            if (elapsed_ >= length)
            {
                elapsed_ = -1f;
                if (finishFunction != null)
                {
                    finishFunction();
                }
            }
        }
    }

    /// <summary>
    /// Types the text of the label it is on a few characters a frame.
    /// </summary>
    public class UIPrintWriter : MonoBehaviour
    {
        /// <summary>Characters shown per second.</summary>
        public float charsPerSecond = 30f;

        private string text_ = string.Empty;
        private float shown_;

        public void SetText(string text)
        {
            text_ = text ?? string.Empty;
            shown_ = 0f;
            Show();
        }

        public bool IsFinished()
        {
            return shown_ >= text_.Length;
        }

        /// <summary>Shows the whole text at once.</summary>
        public void Finish()
        {
            shown_ = text_.Length;
            Show();
        }

        private void Update()
        {
            if (IsFinished())
            {
                return;
            }
            shown_ = Mathf.Min(text_.Length, shown_ + charsPerSecond * Time.deltaTime);
            Show();
        }

        private void Show()
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null)
            {
                label.text = text_.Substring(0, Mathf.Min(text_.Length, (int)shown_));
            }
        }
    }

    /// <summary>
    /// Fits a widget's texture to the screen; nothing is drawn, so it only keeps the widget.
    /// </summary>
    public class UITextureAdapter : MonoBehaviour
    {
        public UIWidget widget;

        public void Applay()
        {
        }
    }
}
