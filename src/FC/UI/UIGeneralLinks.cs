/*
 * Connects nodes to data stores in three ways: UIGeneralNodeLink writes a store value, or a
 * formatted one, into a node; UIGeneralCallbackLink runs a function for one store path;
 * UIGeneralCallbackForDSs runs one function for whole stores. The first two hand their store id
 * and path to the UIDataLink base and then call its Sync. The third subscribes its own StoreWatch
 * for each store id with the DataStoreManager. Each Link reuses a matching component already on
 * the node, so linking again replaces the function instead of adding a second one.
 */
using System.Collections.Generic;
using FC.DS;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// Shows the value at a store path on a node with SetData, or what the format function gives
    /// when there is one, whenever the value changes.
    /// </summary>
    public class UIGeneralNodeLink : UIDataLink
    {
        /// <summary>
        /// When set, its result replaces the store value entirely: the changed data is ignored, and
        /// the function must fetch whatever it needs itself.
        /// </summary>
        private Function<object> format_;

        /// <summary>
        /// A node has at most one such link, so a second Link call on the same node points it at
        /// the new store, path and format.
        /// </summary>
        public static UIGeneralNodeLink Link(UINode node, string dsID, string path, Function<object> format = null)
        {
            UIGeneralNodeLink link = node.GetComponent<UIGeneralNodeLink>();
            if (link == null)
            {
                link = node.gameObject.AddComponent<UIGeneralNodeLink>();
            }
            link.node_ = node;
            link.format_ = format;
            link.dataStoreID = dsID;
            link.dataPath = path;
            link.Sync();
            return link;
        }

        public override void OnDataChanged(object data)
        {
            // Falls back to the UINode on this GameObject when the link was added without going
            // through Link.
            UINode node = node_ != null ? node_ : GetComponent<UINode>();
            if (node != null)
            {
                node.SetData(format_ != null ? format_() : data);
            }
        }
    }

    /// <summary>
    /// Calls a function whenever the value at a store path changes (and once on Link).
    /// </summary>
    public class UIGeneralCallbackLink : UIDataLink
    {
        private Action onChange_;

        public static UIGeneralCallbackLink Link(UINode node, string dsID, string path, Action onChange)
        {
            UIGeneralCallbackLink link = null;
            // A node can hold several callback links. One is reused only when both the store id
            // and the path match, and a null path matches a link whose dataPath is the empty
            // string.
            foreach (UIGeneralCallbackLink existing in node.GetComponents<UIGeneralCallbackLink>())
            {
                if (existing.dataStoreID == dsID && existing.dataPath == (path ?? string.Empty))
                {
                    link = existing;
                    break;
                }
            }
            if (link == null)
            {
                link = node.gameObject.AddComponent<UIGeneralCallbackLink>();
            }
            link.node_ = node;
            link.onChange_ = onChange;
            link.dataStoreID = dsID;
            link.dataPath = path;
            link.Sync();
            return link;
        }

        public override void OnDataChanged(object data)
        {
            if (onChange_ != null)
            {
                onChange_();
            }
        }
    }

    /// <summary>
    /// Calls a function whenever anything in any of several stores changes (and once on Link);
    /// Sync(node) calls it again.
    /// </summary>
    public class UIGeneralCallbackForDSs : MonoBehaviour
    {
        /// <summary>Hears one store for the link.</summary>
        private class StoreWatch : DataSubscriber
        {
            public UIGeneralCallbackForDSs owner;
            public string storeId;
            public DataStoreManager manager;

            public void OnDataStoreChanged(DataStore ds, string path)
            {
                // Unwatch clears owner before it unsubscribes, so a watch that still gets a
                // notification afterwards removes itself from the manager instead of calling a
                // link that is gone.
                if (owner == null)
                {
                    manager.Unsubscribe(storeId, this);
                    return;
                }
                owner.Changed();
            }

            public string SubscribedPath
            {
                // An empty path, so the watch hears the whole store rather than one value.
                get { return string.Empty; }
            }
        }

        private Action onChange_;
        /// <summary>
        /// Holds one watch per store id given to the latest Link; Unwatch empties it.
        /// </summary>
        private List<StoreWatch> watches_ = new List<StoreWatch>();

        public static UIGeneralCallbackForDSs Link(UINode node, Action onChange, params string[] dsIDs)
        {
            UIGeneralCallbackForDSs link = node.GetComponent<UIGeneralCallbackForDSs>();
            if (link == null)
            {
                link = node.gameObject.AddComponent<UIGeneralCallbackForDSs>();
            }
            // Drops the watches from any earlier Link first, so relinking with other store ids
            // leaves none of the old stores calling.
            link.Unwatch();
            link.onChange_ = onChange;
            DataStoreManager manager = UIDataLink.Manager();
            // With no ids or no manager the link watches nothing, but the function still runs once
            // below.
            if (dsIDs != null && manager != null)
            {
                foreach (string id in dsIDs)
                {
                    StoreWatch watch = new StoreWatch();
                    watch.owner = link;
                    watch.storeId = id;
                    watch.manager = manager;
                    manager.Subscribe(id, watch);
                    link.watches_.Add(watch);
                }
            }
            link.Changed();
            return link;
        }

        /// <summary>Calls the function of the link on the node.</summary>
        public static void Sync(UINode node)
        {
            if (node == null)
            {
                return;
            }
            UIGeneralCallbackForDSs link = node.GetComponent<UIGeneralCallbackForDSs>();
            if (link != null)
            {
                link.Changed();
            }
        }

        private void Changed()
        {
            if (onChange_ != null)
            {
                onChange_();
            }
        }

        internal void Unwatch()
        {
            foreach (StoreWatch watch in watches_)
            {
                watch.owner = null;
                watch.manager.Unsubscribe(watch.storeId, watch);
            }
            watches_.Clear();
        }

        /// <summary>
        /// Unsubscribes when the node goes away, so the manager no longer holds watches that point
        /// at a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            Unwatch();
        }
    }
}
