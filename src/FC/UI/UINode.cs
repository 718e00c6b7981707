using System.Collections.Generic;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A node of a screen: a script on a GameObject of the screen's tree. Its id is its
    /// GameObject's name. Position and size are in the parent's UI space (origin at the parent's
    /// top-left corner, x right, y down, in pixels): the node's pivot lies at
    /// parentSize * unifiedPosition + position, its size is parentSize * unifiedSize + size, and
    /// scaleSize scales it and everything under it. Nothing is drawn; colours, sprites and effects
    /// keep the values they are given.
    /// </summary>
    public class UINode : MonoBehaviour
    {
        /// <summary>
        /// Effects a node can show, as the int values the effect member takes.
        /// </summary>
        public static class Effect
        {
            public const int None = 0;
            public const int Gray = 1;
            public const int Shining = 2;
        }

        private bool click_ = true;
        private Vector2 position_;
        private Vector2 size_;
        private Vector2 unifiedPosition_;
        private Vector2 unifiedSize_;
        private Vector2 pivot_;
        private Vector2 scaleSize_ = Vector2.one;
        private float rotation_;
        private Color color_ = Color.white;
        private string colorName_;
        private int effect_;
        private int layer_;
        private UINode eventHandler_;

        /// <summary>The node's name, which GetUINode looks for.</summary>
        public string id
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        /// <summary>Whether the node takes touches.</summary>
        public bool click
        {
            get { return click_; }
            set { click_ = value; }
        }

        /// <summary>The node above this one in the tree; setting it moves the node there.</summary>
        public UINode parent
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    UINode node = t.GetComponent<UINode>();
                    if (node != null)
                    {
                        return node;
                    }
                }
                return null;
            }
            set
            {
                transform.SetParent(value == null ? null : value.transform, false);
            }
        }

        /// <summary>Offset of the pivot in pixels of the parent's space.</summary>
        public Vector2 position
        {
            get { return position_; }
            set { position_ = value; }
        }

        /// <summary>Size in pixels, added to the part given by unifiedSize.</summary>
        public Vector2 size
        {
            get { return size_; }
            set { size_ = value; }
        }

        /// <summary>Position of the pivot as a fraction of the parent's size.</summary>
        public Vector2 unifiedPosition
        {
            get { return unifiedPosition_; }
            set { unifiedPosition_ = value; }
        }

        /// <summary>Size as a fraction of the parent's size.</summary>
        public Vector2 unifiedSize
        {
            get { return unifiedSize_; }
            set { unifiedSize_ = value; }
        }

        /// <summary>The point of the node (as a fraction of its size) that position places; (0,0) is its top-left.</summary>
        public Vector2 pivot
        {
            get { return pivot_; }
            set { pivot_ = value; }
        }

        /// <summary>Scale of the node and its children; (0,0) makes it vanish.</summary>
        public Vector2 scaleSize
        {
            get { return scaleSize_; }
            set { scaleSize_ = value; }
        }

        /// <summary>Rotation in degrees.</summary>
        public float rotation
        {
            get { return rotation_; }
            set { rotation_ = value; }
        }

        public virtual Color color
        {
            get { return color_; }
            set { color_ = value; }
        }

        /// <summary>A colour named in the UI settings ("general", "red", ...); setting it sets color.</summary>
        public string colorName
        {
            get { return colorName_; }
            set
            {
                colorName_ = value;
                UISetting.UIColor named = UISetting.current.GetUIColor(value);
                if (named != null)
                {
                    color = named.color;
                }
            }
        }

        public void SetUISettingColor(string name)
        {
            colorName = name;
        }

        /// <summary>The effect shown on the node, one of the Effect values.</summary>
        public int effect
        {
            get { return effect_; }
            set { effect_ = value; }
        }

        /// <summary>Draw order relative to the parent.</summary>
        public int layer
        {
            get { return layer_; }
            set { layer_ = value; }
        }

        /// <summary>Absolute draw order: the parent's frameLayer plus layer. A screen's is its screen layer.</summary>
        public int frameLayer
        {
            get
            {
                UINode p = parent;
                return (p != null ? p.frameLayer : 0) + layer_;
            }
        }

        /// <summary>The node that also gets this node's presses and drags (such as the panel that scrolls it).</summary>
        public UINode eventHandler
        {
            get { return eventHandler_; }
            set { eventHandler_ = value; }
        }

        /// <summary>Size on the screen, scales included.</summary>
        public Vector2 frameSize
        {
            get { return Vector2.Scale(LocalSize(), WorldScale()); }
        }

        /// <summary>Gives the node the size that makes its frameSize the one asked.</summary>
        public void SetTargetSize(Vector2 target)
        {
            Vector2 scale = WorldScale();
            Vector2 inner = ParentInnerSize();
            size_ = new Vector2(Divide(target.x, scale.x) - inner.x * unifiedSize_.x,
                                Divide(target.y, scale.y) - inner.y * unifiedSize_.y);
        }

        /// <summary>Shows the value; each kind of node reads it its own way. A plain node shows nothing.</summary>
        public virtual void SetData(object data)
        {
        }

        /// <summary>Recomputes the node's own size (labels measure their text).</summary>
        public virtual void UpdateSize()
        {
        }

        /// <summary>Recomputes the sizes of the node and everything under it.</summary>
        public virtual void UpdateTree()
        {
            foreach (UINode node in GetComponentsInChildren<UINode>(true))
            {
                node.UpdateSize();
            }
        }

        /// <summary>
        /// The node of that id at any depth under this one, this one included, depth first; null
        /// when there is none. "List[2]" is item 2 of the list node "List".
        /// </summary>
        public UINode GetUINode(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            UINode found = Find(transform, id, false);
            if (found == null)
            {
                found = FindItem(this, id, false);
            }
            return found;
        }

        /// <summary>A point of the node's own space (anchor is a fraction of its size, added to p) in world space.</summary>
        public Vector3 UIToWorldPoint(Vector2 p, Vector2 anchor)
        {
            Vector2 local = Vector2.Scale(LocalSize(), anchor) + p;
            return ToWorld(local);
        }

        /// <summary>A point of the node's own space, from its top-left corner, in world space.</summary>
        public Vector3 UIToWorldPoint(Vector2 p)
        {
            return UIToWorldPoint(p, Vector2.zero);
        }

        /// <summary>A world point in the node's own space (what its children's position is given in).</summary>
        public Vector2 WorldToUIPoint(Vector3 world)
        {
            Vector2 origin = ToWorld(Vector2.zero);
            Vector2 scale = WorldScale();
            Vector2 d = (Vector2)world - origin;
            return new Vector2(Divide(d.x, scale.x), Divide(d.y, scale.y));
        }

        /// <summary>Whether a world point lies on the node's frame.</summary>
        public bool HitTest(Vector2 world)
        {
            Vector2 origin = ToWorld(Vector2.zero);
            Vector2 size = frameSize;
            return world.x >= origin.x && world.y >= origin.y && world.x <= origin.x + size.x && world.y <= origin.y + size.y;
        }

        // ---------------------------------------------------------------- geometry

        /// <summary>Unscaled size in the node's own units.</summary>
        internal Vector2 LocalSize()
        {
            Vector2 inner = ParentInnerSize();
            return new Vector2(inner.x * unifiedSize_.x + size_.x, inner.y * unifiedSize_.y + size_.y);
        }

        /// <summary>The scale from the node's own units to world units.</summary>
        internal Vector2 WorldScale()
        {
            UINode p = parent;
            Vector2 outer = p != null ? p.WorldScale() : Vector2.one;
            return Vector2.Scale(outer, scaleSize_);
        }

        private Vector2 ParentInnerSize()
        {
            UINode p = parent;
            return p != null ? p.LocalSize() : UIManager.ScreenSize;
        }

        /// <summary>The node's top-left corner in the parent's space.</summary>
        private Vector2 TopLeftInParent()
        {
            Vector2 inner = ParentInnerSize();
            Vector2 anchorPoint = Vector2.Scale(inner, unifiedPosition_) + position_;
            Vector2 extent = Vector2.Scale(LocalSize(), scaleSize_);
            return anchorPoint - Vector2.Scale(extent, pivot_);
        }

        /// <summary>A point of the node's own space in world space.</summary>
        internal Vector2 ToWorld(Vector2 local)
        {
            Vector2 inParent = TopLeftInParent() + Vector2.Scale(local, scaleSize_);
            UINode p = parent;
            if (p == null)
            {
                return inParent;
            }
            return p.ToWorld(inParent + p.ContentOffset());
        }

        /// <summary>How far the node's children are shifted (a scrolled panel moves them).</summary>
        internal virtual Vector2 ContentOffset()
        {
            return Vector2.zero;
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // ---------------------------------------------------------------- lookup

        /// <summary>Depth-first search by name; list templates are not searched.</summary>
        internal static UINode Find(Transform t, string id, bool activeOnly)
        {
            if (t == null || (activeOnly && !t.gameObject.activeSelf))
            {
                return null;
            }
            if (t.name == id)
            {
                UINode node = t.GetComponent<UINode>();
                if (node != null)
                {
                    return node;
                }
            }
            UIListBase list = t.GetComponent<UIListBase>();
            foreach (Transform child in t)
            {
                if (list != null && list.IsTemplate(child))
                {
                    continue;
                }
                UINode found = Find(child, id, activeOnly);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>"Name[i]": item i of the list node Name found under root.</summary>
        internal static UINode FindItem(UINode root, string id, bool activeOnly)
        {
            int open = id.LastIndexOf('[');
            if (open <= 0 || !id.EndsWith("]"))
            {
                return null;
            }
            int index;
            if (!int.TryParse(id.Substring(open + 1, id.Length - open - 2), out index))
            {
                return null;
            }
            UINode listNode = Find(root.transform, id.Substring(0, open), activeOnly);
            UIListBase list = listNode as UIListBase;
            if (list == null && listNode != null)
            {
                list = listNode.GetComponent<UIListBase>();
            }
            return list != null ? list.GetItem(index) : null;
        }
    }
}
