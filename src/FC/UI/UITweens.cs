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

        /// <summary>Takes the node's current value as from and to where they are not given yet, once.</summary>
        protected void Prepare()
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
    /// A tween of one value of its node, of type T: from and to are the node's value when the
    /// tween is first played or sampled, each until it is given.
    /// </summary>
    public abstract class UITweener<T> : UITweener
    {
        private T from_;
        private T to_;
        private bool fromGiven_;
        private bool toGiven_;

        public T from
        {
            get { return from_; }
            set { Prepare(); from_ = value; fromGiven_ = true; }
        }

        public T to
        {
            get { return to_; }
            set { Prepare(); to_ = value; toGiven_ = true; }
        }

        /// <summary>
        /// Adds (or takes) the tween of type TTween on go, to run duration seconds from now, from
        /// the node's value now to target.
        /// </summary>
        protected static TTween Begin<TTween>(GameObject go, float duration, T target) where TTween : UITweener<T>
        {
            TTween tween = Begin<TTween>(go, duration);
            tween.from = tween.Current(tween.Node());
            tween.to = target;
            return tween;
        }

        /// <summary>The node's value now; the value of no node when node is null.</summary>
        protected abstract T Current(UINode node);

        /// <summary>Gives the node the value at factor f from from to to.</summary>
        protected abstract void Apply(UINode node, float f);

        protected override void Capture()
        {
            T now = Current(Node());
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
                Apply(node, f);
            }
        }
    }

    /// <summary>
    /// Tweens the node's scaleSize.
    /// </summary>
    public class UITweenScale : UITweener<Vector2>
    {
        public static UITweenScale Begin(GameObject go, float duration, Vector2 scale)
        {
            return Begin<UITweenScale>(go, duration, scale);
        }

        protected override Vector2 Current(UINode node)
        {
            return node != null ? node.scaleSize : Vector2.one;
        }

        protected override void Apply(UINode node, float f)
        {
            node.scaleSize = Vector2.Lerp(from, to, f);
        }
    }

    /// <summary>
    /// Tweens the node's place: x, y are position and z, w unifiedPosition.
    /// </summary>
    public class UITweenPosition : UITweener<Vector4>
    {
        public static UITweenPosition Begin(GameObject go, float duration, Vector4 place)
        {
            return Begin<UITweenPosition>(go, duration, place);
        }

        protected override Vector4 Current(UINode node)
        {
            if (node == null)
            {
                return Vector4.zero;
            }
            return new Vector4(node.position.x, node.position.y, node.unifiedPosition.x, node.unifiedPosition.y);
        }

        protected override void Apply(UINode node, float f)
        {
            node.position = new Vector2(Mathf.Lerp(from.x, to.x, f), Mathf.Lerp(from.y, to.y, f));
            node.unifiedPosition = new Vector2(Mathf.Lerp(from.z, to.z, f), Mathf.Lerp(from.w, to.w, f));
        }
    }

    /// <summary>
    /// Tweens the node's rotation (degrees).
    /// </summary>
    public class UITweenRotation : UITweener<float>
    {
        protected override float Current(UINode node)
        {
            return node != null ? node.rotation : 0f;
        }

        protected override void Apply(UINode node, float f)
        {
            node.rotation = Mathf.Lerp(from, to, f);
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
