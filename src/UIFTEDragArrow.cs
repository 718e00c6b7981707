/*
 * Each frame, stretches and rotates its own node into an arrow from the centre of a source node to
 * the centre of a target node. Both nodes are found from colon-separated id paths through the
 * screens manager. A lookup is retried every frame until it succeeds, and after that the node is
 * cached. The "ID_Hand" child turns 180 degrees when the arrow points left.
 */
using UnityEngine;

using FC.UI;

public class UIFTEDragArrow : MonoBehaviour
{
    UINode selfNode_;
    UINode hand_;

    /// <summary>
    /// Calls Update once so the arrow is placed immediately instead of on the next frame.
    /// </summary>
    void Start()
    {
        selfNode_ = GetComponent<UINode>();
        hand_ = selfNode_.GetUINode("ID_Hand");
        Update();
    }

    string fromID_;
    public string fromID
    {
        get { return fromID_; }
        set
        {
            // Because FindFrom only searches while fromNode_ is null, a new id set after a node
            // was found does not change the node used.
            fromID_ = value;
            FindFrom();
        }
    }

    UINode fromNode_;

    string targetID_;
    public string targetID
    {
        get { return targetID_; }
        set
        {
            targetID_ = value;
            FindTarget();
        }
    }

    UINode targetNode_;

    void FindFrom()
    {
        if (!string.IsNullOrEmpty(fromID_) && fromNode_ == null)
        {
            // A path "a:b:c" finds "a" through the screens manager, then child "b", then child
            // "c". A missing step leaves the node null, and the search is repeated next frame.
            var idPath = fromID_.Split(':');
            fromNode_ = FC.Facade.Instance.screensManager.GetUINode(idPath[0]);
            for (var i = 1; i < idPath.Length; i++)
            {
                if (fromNode_ != null)
                {
                    fromNode_ = fromNode_.GetUINode(idPath[i]);
                }
            }
        }
    }

    void FindTarget()
    {
        if (!string.IsNullOrEmpty(targetID_) && targetNode_ == null)
        {
            var idPath = targetID_.Split(':');
            targetNode_ = FC.Facade.Instance.screensManager.GetUINode(idPath[0]);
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

        FindFrom();
        FindTarget();

        if (targetNode_ == null || fromNode_ == null)
        {
            return;
        }

        // make the arrow ...
        Vector3 worldFrom = fromNode_.UIToWorldPoint(Vector2.zero, UIMath.Center);
        // Converted into the parent's UI space, because the node's position is expressed there.
        Vector2 uiFrom = selfNode_.parent.WorldToUIPoint(worldFrom);

        Vector3 worldTarget = targetNode_.UIToWorldPoint(Vector2.zero, UIMath.Center);
        Vector2 uiTarget = selfNode_.parent.WorldToUIPoint(worldTarget);

        selfNode_.position = uiFrom;
        var size = selfNode_.size;
        var dir = uiTarget - uiFrom;
        // The width becomes the distance between the points. For example, a dir of (3, 4) gives 5.
        size.x = dir.magnitude;
        selfNode_.size = size;
        // The signed angle (-180 to 180) tells targets above and below the same line apart.
        selfNode_.rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // A target to the left flips the hand so that it does not appear upside down along the
        // rotated arrow.
        if (dir.x < 0)
        {
            hand_.rotation = 180;
        }
        else
        {
            hand_.rotation = 0;
        }
    }
}
