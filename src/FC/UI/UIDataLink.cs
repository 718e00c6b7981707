using System.Collections.Generic;
using FC.DS;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Binds a node to the value at dataPath in the data store dataStoreID. Sync reads the value
    /// and calls OnDataChanged(DataStore), whose default calls OnDataChanged(object) with the
    /// value. From the first Sync on, the link is subscribed to the store by name: every later
    /// SetValue that touches its path, and every NotifyChanged of the store, calls
    /// OnDataChanged(DataStore) again, until the link is destroyed. Items of a list link share
    /// the list's actions, so what an item emits reaches the list's listeners.
    /// </summary>
    public class UIDataLink : MonoBehaviour, DataSubscriber
    {
        protected string dataStoreID_;
        protected string dataPath_;

        /// <summary>The node the link shows its data on (subclasses set it).</summary>
        protected UINode node_;

        /// <summary>The value last read from the store.</summary>
        public object dataObject;

        private EventEmitter actions_;
        private string subscribedTo_;
        private DataStoreManager subscribedManager_;
        private int dispatching_;
        private bool changedAgain_;
        private List<UIListBase> deferredLists_;
        private bool released_;

        public string dataStoreID
        {
            get { return dataStoreID_; }
            set
            {
                if (subscribedTo_ != null && subscribedTo_ != value)
                {
                    Unsubscribe();
                }
                dataStoreID_ = value;
            }
        }

        public string dataPath
        {
            get { return dataPath_; }
            set { dataPath_ = value ?? string.Empty; }
        }

        /// <summary>Events the link's node reports (clicks on items...) to whoever listens.</summary>
        public EventEmitter actions
        {
            get
            {
                if (actions_ == null)
                {
                    actions_ = new EventEmitter();
                }
                return actions_;
            }
            set
            {
                actions_ = value;
                OnActionsChanged();
            }
        }

        /// <summary>Called when another emitter is given to the link.</summary>
        protected virtual void OnActionsChanged()
        {
        }

        /// <summary>The path the link reads, for the store's change notices.</summary>
        public string SubscribedPath
        {
            get { return dataPath_ ?? string.Empty; }
        }

        /// <summary>Reads the store and shows its value; subscribes to later changes.</summary>
        public virtual void Sync()
        {
            if (string.IsNullOrEmpty(dataStoreID_))
            {
                return;
            }
            DataStoreManager manager = Manager();
            if (manager == null)
            {
                return;
            }
            released_ = false;
            manager.Subscribe(dataStoreID_, this);
            subscribedTo_ = dataStoreID_;
            subscribedManager_ = manager;
            DataStore ds = manager.GetDataStore(dataStoreID_);
            if (ds != null)
            {
                Dispatch(ds);
            }
        }

        /// <summary>The store changed; the default hands the value at dataPath to OnDataChanged(object).</summary>
        public virtual void OnDataChanged(DataStore ds)
        {
            OnDataChanged(ds.GetValue(dataPath_ ?? string.Empty));
        }

        /// <summary>Shows the value (a JToken for JSON stores, the object for class stores).</summary>
        public virtual void OnDataChanged(object data)
        {
        }

        /// <summary>
        /// Shows or hides the child of node_ of that id, giving it the value when there is one;
        /// node_ is set, a missing child is passed over.
        /// </summary>
        protected void ShowNode(string id, bool shown, object value)
        {
            UINode node = node_.GetUINode(id);
            if (node == null)
            {
                return;
            }
            node.gameObject.SetActive(shown);
            if (shown && value != null)
            {
                node.SetData(value);
            }
        }

        /// <summary>
        /// Marks the link's node (node_, else the UINode on the object) as highlighted or not: it
        /// shines, and its child markID is shown, or neither.
        /// </summary>
        protected void ShowNodeHighLight(bool show, string markID)
        {
            UINode node = node_ != null ? node_ : GetComponent<UINode>();
            if (node == null)
            {
                return;
            }
            node.effect = show ? UINode.Effect.Shining : UINode.Effect.None;
            UINode mark = node.GetUINode(markID);
            if (mark != null)
            {
                mark.gameObject.SetActive(show);
            }
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            Unsubscribe();
        }

        /// <summary>Called by the store when data at the link's path changed.</summary>
        public void OnDataStoreChanged(DataStore ds, string path)
        {
            if (this == null)
            {
                // Destroyed before it could say so (its object was never active).
                Unsubscribe();
                return;
            }
            if (released_ || ds.id != dataStoreID_)
            {
                return;
            }
            Dispatch(ds);
        }

        /// <summary>True while the link is handling a data change.</summary>
        internal bool IsDispatching
        {
            get { return dispatching_ > 0; }
        }

        /// <summary>A list this link drives changed its count during a data change: link its items afterwards.</summary>
        internal void DeferList(UIListBase list)
        {
            if (deferredLists_ == null)
            {
                deferredLists_ = new List<UIListBase>();
            }
            if (!deferredLists_.Contains(list))
            {
                deferredLists_.Add(list);
            }
        }

        private void Dispatch(DataStore ds)
        {
            if (dispatching_ > 0)
            {
                // The link changed its own data while handling a change: handle it once more after.
                changedAgain_ = true;
                return;
            }
            int rounds = 0;
            do
            {
                changedAgain_ = false;
                dispatching_++;
                try
                {
                    dataObject = ds.GetValue(dataPath_ ?? string.Empty);
                    OnDataChanged(ds);
                }
                finally
                {
                    dispatching_--;
                }
            }
            while (changedAgain_ && ++rounds < 2);
            changedAgain_ = false;
        }

        /// <summary>
        /// The items of the lists a data change filled are linked at the end of the frame, once
        /// the code that linked the list has set up what its items read (their parent, callbacks,
        /// listeners), or when the list's screen is shown.
        /// </summary>
        protected virtual void LateUpdate()
        {
            FlushLists();
        }

        private void FlushLists()
        {
            while (deferredLists_ != null && deferredLists_.Count > 0)
            {
                UIListBase list = deferredLists_[0];
                deferredLists_.RemoveAt(0);
                if (list != null)
                {
                    list.LinkItems();
                }
            }
        }

        /// <summary>Stops hearing the store (the link's list item was taken away).</summary>
        internal void Release()
        {
            released_ = true;
            Unsubscribe();
        }

        /// <summary>Unhooks every data link on the object and under it (it is being taken away).</summary>
        internal static void ReleaseAll(GameObject go)
        {
            foreach (UIDataLink link in go.GetComponentsInChildren<UIDataLink>(true))
            {
                link.Release();
            }
            foreach (UIGeneralCallbackForDSs link in go.GetComponentsInChildren<UIGeneralCallbackForDSs>(true))
            {
                link.Unwatch();
            }
        }

        private void Unsubscribe()
        {
            // The store manager subscribed to is told, not the facade's current one: a link
            // destroyed with its scene must not bring a facade into being.
            if (subscribedTo_ != null && subscribedManager_ != null)
            {
                subscribedManager_.Unsubscribe(subscribedTo_, this);
            }
            subscribedTo_ = null;
            subscribedManager_ = null;
        }

        internal static DataStoreManager Manager()
        {
            return Facade.Instance.dataStoreManager;
        }
    }

    /// <summary>
    /// A link that drives a list node: the list hands each of its items to LinkListItem, which
    /// binds the item to its element. Subclasses set the list's count themselves.
    /// </summary>
    public class UIDataListLink : UIDataLink
    {
        /// <summary>Binds item index of the list to its element.</summary>
        public virtual void LinkListItem(UINode item, int index)
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>The path of element index of the array at dataPath.</summary>
        protected string ItemPath(int index)
        {
            return (dataPath_ ?? string.Empty) + "[" + index + "]";
        }
    }

    /// <summary>
    /// A list link that sets the list's count from the array at its path and links item i to
    /// element i (subclasses say how in LinkListItem). The list is the list node the link is on,
    /// or the first list under it that it drives.
    /// </summary>
    public class UIGeneralListLink : UIDataListLink
    {
        public override void OnDataChanged(DataStore ds)
        {
            base.OnDataChanged(ds);
            UIListBase list = FindList();
            if (list != null)
            {
                list.count = UIListBase.CountOf(ds.GetValue(dataPath_ ?? string.Empty));
            }
        }

        /// <summary>The list node this link drives.</summary>
        protected UIListBase FindList()
        {
            UIListBase own = GetComponent<UIListBase>();
            if (own != null)
            {
                return own;
            }
            foreach (UIListBase list in GetComponentsInChildren<UIListBase>(true))
            {
                if (list.FindLink() == this)
                {
                    return list;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A list link that puts a link of the type given to Link on every item, bound to the item's
    /// element, sharing the list's actions.
    /// </summary>
    public class UICustomListLink : UIGeneralListLink
    {
        private System.Type itemType_;

        public static UICustomListLink Link<T>(UINode list, string dsID, string path) where T : UIDataLink
        {
            UICustomListLink link = list.GetComponent<UICustomListLink>();
            if (link == null)
            {
                link = list.gameObject.AddComponent<UICustomListLink>();
            }
            link.itemType_ = typeof(T);
            link.dataStoreID = dsID;
            link.dataPath = path;
            link.Sync();
            return link;
        }

        public override void LinkListItem(UINode item, int index)
        {
            if (itemType_ == null)
            {
                return;
            }
            UIDataLink link = item.GetComponent(itemType_) as UIDataLink;
            if (link == null)
            {
                link = item.gameObject.AddComponent(itemType_) as UIDataLink;
            }
            link.dataStoreID = dataStoreID_;
            link.dataPath = ItemPath(index);
            link.actions = actions;
            link.Sync();
        }

        /// <summary>The items linked already report to the new emitter too.</summary>
        protected override void OnActionsChanged()
        {
            if (itemType_ == null)
            {
                return;
            }
            foreach (UIDataLink link in GetComponentsInChildren<UIDataLink>(true))
            {
                if (link != this && itemType_.IsInstanceOfType(link))
                {
                    link.actions = actions;
                }
            }
        }
    }
}
