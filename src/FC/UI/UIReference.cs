using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// A node that holds an instance of another layout (or prefab) as its child, refObject. The
    /// layout builds the instance with the node; setting RefPrefab replaces it with a copy of the
    /// prefab. GetUINode on the reference reaches into the instance.
    /// </summary>
    public class UIReference : UINode
    {
        private UINode refObject_;
        private UINode refPrefab_;

        /// <summary>The instance of the referenced layout.</summary>
        public UINode refObject
        {
            get { return refObject_; }
        }

        /// <summary>The prefab the instance was made from; setting it makes a new instance.</summary>
        public UINode RefPrefab
        {
            get { return refPrefab_; }
            set
            {
                refPrefab_ = value;
                if (refObject_ != null)
                {
                    GameObject old = refObject_.gameObject;
                    UIDataLink.ReleaseAll(old);
                    old.SetActive(false);
                    old.transform.SetParent(null, false);
                    Object.Destroy(old);
                    refObject_ = null;
                }
                if (value != null)
                {
                    UINode copy = Object.Instantiate(value) as UINode;
                    copy.gameObject.name = value.gameObject.name;
                    copy.transform.SetParent(transform, false);
                    copy.gameObject.SetActive(true);
                    refObject_ = copy;
                }
            }
        }

        /// <summary>Used by the layout builder: the instance it built.</summary>
        internal void SetInstance(UINode instance)
        {
            refObject_ = instance;
        }

        /// <summary>Passes the value to the instance.</summary>
        public override void SetData(object data)
        {
            if (refObject_ != null)
            {
                refObject_.SetData(data);
            }
        }
    }
}
