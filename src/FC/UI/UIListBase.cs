using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A node that shows a list: it keeps an item template (itemPrefab, an inactive child) and
    /// makes count copies of it as its children, laid out in rows of columns. Whenever count is
    /// set, each item is handed to LinkListItem of the list link that drives the list (the
    /// UIDataListLink on the list node or the nearest one above it), which binds it to its
    /// element; while that link is handling a data change, the items are linked when it is done.
    /// </summary>
    public class UIListBase : UINode
    {
        private UINode itemPrefab_;
        private List<UINode> items_ = new List<UINode>();
        private int count_;
        private Vector2 itemSize_;
        private Vector2 spacing_;
        private int columns_ = 1;
        private int limitCount_;

        /// <summary>The template items are copied from; setting it makes the items again from it.</summary>
        public UINode itemPrefab
        {
            get { return itemPrefab_; }
            set
            {
                if (itemPrefab_ == value)
                {
                    return;
                }
                itemPrefab_ = value;
                int n = count_;
                Resize(0);
                count = n;
            }
        }

        /// <summary>Number of items; setting it adds or removes copies of the template and links them all.</summary>
        public int count
        {
            get { return count_; }
            set
            {
                Resize(value);
                LinkItems();
            }
        }

        /// <summary>Size of one item; the template's size unless set.</summary>
        public Vector2 itemSize
        {
            get
            {
                if (itemSize_ != Vector2.zero || itemPrefab_ == null)
                {
                    return itemSize_;
                }
                return itemPrefab_.size;
            }
            set
            {
                itemSize_ = value;
                Arrange();
            }
        }

        /// <summary>Space between items.</summary>
        public Vector2 spacing
        {
            get { return spacing_; }
            set
            {
                spacing_ = value;
                Arrange();
            }
        }

        /// <summary>Items per row.</summary>
        protected int columns
        {
            get { return columns_; }
            set
            {
                columns_ = value;
                Arrange();
            }
        }

        /// <summary>Largest number of items shown (0: no limit).</summary>
        protected int limit
        {
            get { return limitCount_; }
            set
            {
                limitCount_ = value;
                if (limitCount_ > 0 && count_ > limitCount_)
                {
                    count = count_;
                }
            }
        }

        /// <summary>Item i, or null.</summary>
        public UINode GetItem(int index)
        {
            return index >= 0 && index < items_.Count ? items_[index] : null;
        }

        /// <summary>The items, in order.</summary>
        public List<UINode> GetChilds()
        {
            return new List<UINode>(items_);
        }

        /// <summary>A count (int), or an array or list whose length is the count.</summary>
        public override void SetData(object data)
        {
            count = CountOf(data);
        }

        /// <summary>The number of items a value stands for.</summary>
        public static int CountOf(object data)
        {
            if (data == null)
            {
                return 0;
            }
            if (data is int)
            {
                return (int)data;
            }
            JArray array = data as JArray;
            if (array != null)
            {
                return array.Count;
            }
            JValue value = data as JValue;
            if (value != null)
            {
                return value.Type == JTokenType.Integer ? (int)value : 0;
            }
            ICollection collection = data as ICollection;
            if (collection != null)
            {
                return collection.Count;
            }
            return DS.DataStore.Convert<int>(data);
        }

        /// <summary>Whether the child is the item template.</summary>
        internal bool IsTemplate(Transform child)
        {
            return itemPrefab_ != null && itemPrefab_.transform == child;
        }

        /// <summary>Used by the layout builder: the template it built under the list.</summary>
        internal void SetTemplate(UINode template)
        {
            itemPrefab_ = template;
        }

        /// <summary>Width and height the items take.</summary>
        internal Vector2 ItemsExtent()
        {
            if (items_.Count == 0)
            {
                return Vector2.zero;
            }
            Vector2 cell = itemSize;
            int cols = Mathf.Max(1, columns_);
            int rows = (items_.Count + cols - 1) / cols;
            int used = Mathf.Min(cols, items_.Count);
            return new Vector2(used * cell.x + (used - 1) * spacing_.x, rows * cell.y + (rows - 1) * spacing_.y);
        }

        /// <summary>Makes or removes copies of the template until there are n.</summary>
        private void Resize(int n)
        {
            if (n < 0)
            {
                n = 0;
            }
            if (limitCount_ > 0 && n > limitCount_)
            {
                n = limitCount_;
            }
            items_.RemoveAll(delegate(UINode item) { return item == null; });
            while (items_.Count > n)
            {
                UINode last = items_[items_.Count - 1];
                items_.RemoveAt(items_.Count - 1);
                GameObject go = last.gameObject;
                UIDataLink.ReleaseAll(go);
                go.SetActive(false);
                go.transform.SetParent(null, false);
                Object.Destroy(go);
            }
            if (itemPrefab_ == null && n > 0)
            {
                FC.Debug.LogError("UI list '{0}' has no item template", id);
                n = 0;
            }
            while (items_.Count < n)
            {
                GameObject copy = Object.Instantiate(itemPrefab_.gameObject) as GameObject;
                copy.name = itemPrefab_.gameObject.name;
                copy.transform.SetParent(transform, false);
                UINode item = copy.GetComponent<UINode>();
                items_.Add(item);
                copy.SetActive(true);
            }
            count_ = n;
            Arrange();
        }

        /// <summary>Places the items in rows of columns from the list's top-left corner.</summary>
        private void Arrange()
        {
            Vector2 cell = itemSize;
            int cols = Mathf.Max(1, columns_);
            for (int i = 0; i < items_.Count; i++)
            {
                UINode item = items_[i];
                if (item == null)
                {
                    continue;
                }
                Vector2 at = new Vector2((i % cols) * (cell.x + spacing_.x), (i / cols) * (cell.y + spacing_.y));
                item.unifiedPosition = Vector2.zero;
                item.position = at + Vector2.Scale(item.pivot, cell);
            }
        }

        /// <summary>Hands every item to the list link, now or when the link is done with its data change.</summary>
        internal void LinkItems()
        {
            UIDataListLink link = FindLink();
            if (link == null)
            {
                return;
            }
            if (link.IsDispatching)
            {
                link.DeferList(this);
                return;
            }
            for (int i = 0; i < items_.Count; i++)
            {
                if (items_[i] != null)
                {
                    link.LinkListItem(items_[i], i);
                }
            }
        }

        /// <summary>The list link on this node, or the nearest data link above it if that is a list link.</summary>
        internal UIDataListLink FindLink()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIDataLink[] links = t.GetComponents<UIDataLink>();
                foreach (UIDataLink link in links)
                {
                    UIDataListLink listLink = link as UIDataListLink;
                    if (listLink != null)
                    {
                        return listLink;
                    }
                }
                if (links.Length > 0 || (t != transform && t.GetComponent<UIListBase>() != null))
                {
                    return null;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A list laid out as a grid of column items per row.
    /// </summary>
    public class UIGrid : UIListBase
    {
        public bool useCenterAlign;

        private SpriteAlignment alignment_ = SpriteAlignment.TopLeft;

        public int column
        {
            get { return columns; }
            set { columns = value; }
        }

        public int limitCount
        {
            get { return limit; }
            set { limit = value; }
        }

        public SpriteAlignment alignment
        {
            get { return alignment_; }
            set { alignment_ = value; }
        }
    }

    /// <summary>
    /// A scrolling grid; focus scrolls an item into view.
    /// </summary>
    public class UIScrollGrid : UIGrid
    {
        public int focus;
    }

    /// <summary>
    /// A scrolling list, one item per row; focus is the item in view, and OnFocus hears when it changes.
    /// Each frame the list works out the item in view from how far the panel it lies in is scrolled
    /// (the first item before any scroll) and makes it the focus when it is another one.
    /// </summary>
    public class UIScrollList : UIListBase
    {
        public delegate void FocusDelegate(int index);

        public FocusDelegate OnFocus;

        private int focus_;
        private int inView_ = -1;

        public int focus
        {
            get { return focus_; }
            set
            {
                focus_ = value;
                inView_ = value;
                if (OnFocus != null)
                {
                    OnFocus(value);
                }
            }
        }

        /// <summary>Reports the item now in view as the focus when it changed.</summary>
        public void LateUpdate()
        {
            if (count <= 0)
            {
                inView_ = -1;
                return;
            }
            int index = ItemInView();
            if (index != inView_)
            {
                focus = index;
            }
        }

        /// <summary>The row the scroll of the panel above the list has brought to the top.</summary>
        private int ItemInView()
        {
            UIPanel panel = GetComponentInParent<UIPanel>();
            float row = itemSize.y + spacing.y;
            if (panel == null || row <= 0f)
            {
                return 0;
            }
            return Mathf.Clamp(Mathf.RoundToInt(-panel.Offset.y / row), 0, count - 1);
        }
    }

    /// <summary>
    /// A list driven by itemCount, found under a list link node.
    /// </summary>
    public class UICollection : UIListBase
    {
        public int itemCount
        {
            get { return count; }
            set { count = value; }
        }
    }
}
