using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A container that clips its children to its frame and, when dragPanel is set, scrolls them
    /// with drags. Offset is how far the content is scrolled.
    /// </summary>
    public class UIPanel : UINode
    {
        public bool clip = true;
        public bool dragPanel;
        public bool notDragWhenFit;

        /// <summary>Keeps the last child in view as content is added.</summary>
        public bool showLatest;

        /// <summary>Distance from the end within which the panel counts as showing the latest.</summary>
        public float latestBias;

        private Vector2 offset_;

        public Vector2 Offset
        {
            get { return offset_; }
            set { offset_ = value; }
        }

        /// <summary>Whether all the content lies within the panel.</summary>
        public bool fit
        {
            get
            {
                Vector2 content = ContentSize();
                Vector2 own = LocalSize();
                return content.x <= own.x + 0.5f && content.y <= own.y + 0.5f;
            }
        }

        /// <summary>Whether the panel is scrolled to the end of its content.</summary>
        public bool latest
        {
            get
            {
                if (fit)
                {
                    return true;
                }
                float hidden = ContentSize().y - LocalSize().y;
                return -offset_.y >= hidden - latestBias;
            }
        }

        /// <summary>Scrolls back to the start.</summary>
        public void Reset()
        {
            offset_ = Vector2.zero;
        }

        internal override Vector2 ContentOffset()
        {
            return offset_;
        }

        /// <summary>A drag on the panel (or forwarded by a child) scrolls it.</summary>
        public virtual void OnDrag(Vector2 delta)
        {
            if (!dragPanel || (notDragWhenFit && fit))
            {
                return;
            }
            offset_ += delta;
            if (showLatest)
            {
                showLatest = latest;
            }
        }

        /// <summary>Width and height the children take, from the panel's top-left corner.</summary>
        protected Vector2 ContentSize()
        {
            float w = 0f, h = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                UINode node = child.GetComponent<UINode>();
                if (node == null)
                {
                    continue;
                }
                Vector2 far = WorldToUIPoint(node.UIToWorldPoint(Vector2.zero, Vector2.one)) - offset_;
                UIListBase list = node as UIListBase;
                if (list != null)
                {
                    Vector2 itemsFar = list.ItemsExtent();
                    Vector2 listNear = WorldToUIPoint(node.UIToWorldPoint(Vector2.zero)) - offset_;
                    far = new Vector2(Mathf.Max(far.x, listNear.x + itemsFar.x), Mathf.Max(far.y, listNear.y + itemsFar.y));
                }
                w = Mathf.Max(w, far.x);
                h = Mathf.Max(h, far.y);
            }
            return new Vector2(w, h);
        }
    }

    /// <summary>
    /// A panel whose content (its first child node) is dragged around and scaled, such as a map.
    /// </summary>
    public class UIDragPanel : UIPanel
    {
        /// <summary>The dragged content: the first child node.</summary>
        public UINode content
        {
            get
            {
                foreach (Transform child in transform)
                {
                    UINode node = child.GetComponent<UINode>();
                    if (node != null)
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        public override void OnDrag(Vector2 delta)
        {
            UINode c = content;
            if (c != null)
            {
                c.position = c.position + delta;
            }
        }

        /// <summary>Moves the content so that its point pos (in its own space) lies at the panel's centre.</summary>
        public void CenterPos(Vector2 pos, bool immediately)
        {
            UINode c = content;
            if (c == null)
            {
                return;
            }
            Vector2 centre = WorldToUIPoint(UIToWorldPoint(Vector2.zero, UIMath.Center));
            Vector2 at = WorldToUIPoint(c.UIToWorldPoint(pos));
            c.position = c.position + (centre - at);
        }

        public Vector2 GetChildScaleSize()
        {
            UINode c = content;
            return c != null ? c.scaleSize : Vector2.one;
        }

        /// <summary>Scales the content; the zoom delta only matters to the drawing.</summary>
        public void SetChildScale(Vector2 scale, bool keepCentre, float delta)
        {
            UINode c = content;
            if (c == null)
            {
                return;
            }
            Vector2 centre = WorldToUIPoint(UIToWorldPoint(Vector2.zero, UIMath.Center));
            Vector2 before = c.WorldToUIPoint(UIToWorldPoint(Vector2.zero, UIMath.Center));
            c.scaleSize = scale;
            if (keepCentre)
            {
                Vector2 at = WorldToUIPoint(c.UIToWorldPoint(before));
                c.position = c.position + (centre - at);
            }
        }
    }

    /// <summary>
    /// A scroll bar that follows the scrolling of a target node.
    /// </summary>
    public class UIScrollBar : UIWidget
    {
        private UINode target_;

        public UINode targetNode
        {
            get { return target_; }
            set { target_ = value; }
        }

        public void SetDocumentTarget(UINode target)
        {
            target_ = target;
        }
    }
}
