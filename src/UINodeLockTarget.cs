/*
 * Runs an overlay node that tracks a target node found by a colon-separated id path. Each frame it
 * resizes to the target's frame plus a border and an offset, moves over the target's centre, and
 * shows a left or right arrow. It also moves a highlight node, either the target or one of its
 * ancestors, to a layer relative to the overlay's own. Touch events on the overlay are forwarded
 * to the target with SendMessage. A click emits Event_Click before it is forwarded and
 * Event_Post_Logic after. On destroy, the highlight node's recorded layer is put back.
 */
using UnityEngine;
using FC.UI;
using FC;

public class UINodeLockTarget : MonoBehaviour
{
    public const string Event_Click = "Event_Click";
    public const string Event_Post_Logic = "Event_Post_Logic";

    UINode selfNode_;

    UINode arrowL;
    UINode arrowR;

    string targetID_;

    UINode targetNode_;
    public UINode targetNode
    {
        get { return targetNode_; }
        set { targetNode_ = value; }
    }

    //how many level need to highlight
    public int highlightParent = 0;

    UINode hightlightNode;
    //record the origin layer
    int originLayer = 1;

    public string targetID
    {
        get { return targetID_; }
        set
        {
            targetID_ = value;
            FindTarget();
        }
    }

    public EventEmitter emmitter = new EventEmitter();

    /// <summary>
    /// -1 shows the left arrow, 1 shows the right arrow, and any other value shows neither.
    /// </summary>
    int arrowPos_ = -1;
    public int arrowPos
    {
        set
        {
            arrowPos_ = value;
        }
    }

    Vector2 sizeOffset_ = Vector2.zero;
    public Vector2 sizeOffset
    {
        set
        {
            sizeOffset_ = value;
        }
    }

    /// <summary>
    /// Added to the target's frame size. For example, a 200x100 target with no offset gives a
    /// 250x150 overlay.
    /// </summary>
    Vector2 borderSize = new Vector2(50, 50);
    public bool enableClick = true;
    public bool enableDrag = true;
    /// <summary>
    /// When false, FindTarget clears the event handler of the first node in the path, the one
    /// returned by the screens manager, and not the final child.
    /// </summary>
    public bool draglist = true;

    void Awake()
    {
        selfNode_ = GetComponent<UINode>();

        arrowL = selfNode_.GetUINode("ID_ArrowL");
        arrowR = selfNode_.GetUINode("ID_ArrowR");
        // Stays hidden until Update finds an active target.
        selfNode_.enabled = false;
        arrowL.enabled = false;
        arrowR.enabled = false;

        selfNode_.layer = 10;
    }

    void OnDestroy()
    {
        //recover the origin layer
        if (null != hightlightNode)
        {
            hightlightNode.layer = originLayer;
        }
    }

    void FindTarget()
    {
        if (!string.IsNullOrEmpty(targetID_) && targetNode_ == null)
        {
            var idPath = targetID_.Split(':');
            targetNode_ = FC.Facade.Instance.screensManager.GetUINode(idPath[0]);
            //disable click
            if (!draglist && null != targetNode_)
                targetNode_.eventHandler = null;

            for (var i = 1; i < idPath.Length; i++)
            {
                if (targetNode_ != null)
                {
                    targetNode_ = targetNode_.GetUINode(idPath[i]);
                }
            }
        }
    }

    void Update()
    {
        if (selfNode_ == null)
        {
            return;
        }

        FindTarget();

        // Hides the overlay while the target is missing or inactive; the lookup is still retried
        // each frame.
        if (targetNode_ == null
            || targetNode_.gameObject.activeInHierarchy == false)
        {
            selfNode_.enabled = false;
            return;
        }
        selfNode_.enabled = true;

        arrowL.enabled = arrowPos_ == -1;
        arrowR.enabled = arrowPos_ == 1;

        // The highlight node is chosen only once. It walks up highlightParent parents, so a value
        // of 2 gives the target's grandparent.
        if (hightlightNode == null)
        {
            hightlightNode = targetNode_;
            if (null != hightlightNode)
            {
                for (int i = 0; i < highlightParent; ++i)
                {
                    hightlightNode = hightlightNode.parent;
                }
            }
            // The layer is recorded from the highlighted node, highlightParent levels up, which
            // is the node it is restored on.
            originLayer = hightlightNode.layer;
        }

        // Recomputed whenever the highlight's frameLayer differs from the overlay's minus 10. For
        // example, an overlay frameLayer of 30 and a parent frameLayer of 5 give a layer of 15.
        if (hightlightNode.frameLayer != (selfNode_.frameLayer - 10))
        {
            hightlightNode.layer = (int)(selfNode_.frameLayer - hightlightNode.parent.frameLayer - 10);
        }

        var size = targetNode_.frameSize;
        selfNode_.SetTargetSize(size + borderSize + sizeOffset_);

        Vector3 worldFrom = targetNode_.UIToWorldPoint(Vector2.zero, UIMath.Center);
        selfNode_.position = selfNode_.parent.WorldToUIPoint(worldFrom);
    }

    void OnPress(bool pressed)
    {
        // Press, double-click, select and drop are forwarded regardless of the enableClick and
        // enableDrag flags.
        if (targetNode_ != null)
        {
            targetNode_.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnClick()
    {
        if (targetNode_ != null && enableClick)
        {
            // Listeners on Event_Click run before the target handles the click, and listeners on
            // Event_Post_Logic run after.
            emmitter.Emit(Event_Click);
            targetNode_.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            emmitter.Emit(Event_Post_Logic);
        }
    }

    void OnDoubleClick()
    {
        if (targetNode_ != null)
        {
            targetNode_.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnSelect(bool selected)
    {
        if (targetNode_ != null)
        {
            targetNode_.SendMessage("OnSelect", selected, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDrag(Vector2 delta)
    {
        // Drags reach the target only while enableDrag is true.
        if (targetNode_ != null && enableDrag)
        {
            targetNode_.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDrop(GameObject go)
    {
        if (targetNode_ != null)
        {
            targetNode_.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
        }
    }
}
