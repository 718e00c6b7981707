using System.Collections.Generic;
using FC.UI;
using UnityEngine;

/// <summary>
/// Base of the data links that show a card a player can tap or drag: the spare-card portraits and
/// the squad slots. The link hears the touch messages of its node (OnPress, OnDrag) and reports on
/// its actions, with the node's GameObject: a press followed by a drag starts a card drag
/// (Event_OnDragStartCard), every move reports Event_OnDragingCard(GameObject, Vector2 delta) and
/// letting go drops it (Event_OnDropCard). A card lying in a scrolling list (under a UIPanel that
/// drags) is taken out of the list, and reports Event_OnDragXStartCard, Event_OnDragingXCard and
/// Event_OnDropXCard instead. Taps arrive through the node's UIEventListener (Event_OnClickCard).
/// While a card is dragged, every shown card link hears where it is (OnCardDragged), so drop slots
/// can tell whether the card is over them.
/// </summary>
public class DataLinkCardBase : UIDataLink
{
    public const string Event_OnClickCard = "Event_OnClickCard";
    public const string Event_OnDragStartCard = "Event_OnDragStartCard";
    public const string Event_OnDragingCard = "Event_OnDragingCard";
    public const string Event_OnDropCard = "Event_OnDropCard";
    public const string Event_OnDragXStartCard = "Event_OnDragXStartCard";
    public const string Event_OnDragingXCard = "Event_OnDragingXCard";
    public const string Event_OnDropXCard = "Event_OnDropXCard";

    /// <summary>The card links on the screens now.</summary>
    private static readonly List<DataLinkCardBase> shown_ = new List<DataLinkCardBase>();

    /// <summary>The card being dragged, or null.</summary>
    private static DataLinkCardBase dragged_;

    private bool pressed_;
    private bool dragging_;
    private bool fromList_;

    /// <summary>Fades the card (its node and everything under it): 0.5 while it is dragged away, 1 back.</summary>
    public void SetAlpha(float alpha)
    {
        UINode[] nodes = GetComponentsInChildren<UINode>(true);
        foreach (UINode node in nodes)
        {
            Color color = node.color;
            color.a = alpha;
            node.color = color;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (!shown_.Contains(this))
        {
            shown_.Add(this);
        }
    }

    public override void OnDisable()
    {
        pressed_ = false;
        if (dragging_)
        {
            dragging_ = false;
            if (dragged_ == this)
            {
                dragged_ = null;
            }
        }
        shown_.Remove(this);
        base.OnDisable();
    }

    /// <summary>Whether a drag may take the card now (a card is shown, the slot is open...).</summary>
    protected virtual bool CanDragCard()
    {
        return true;
    }

    /// <summary>
    /// The card being dragged moved (card), or the drag ended (null). UICamera.lastTouchPosition is
    /// where the finger is.
    /// </summary>
    protected virtual void OnCardDragged(DataLinkCardBase card)
    {
    }

    /// <summary>Size on the screen of the card being dragged (what the cursor shows under the finger).</summary>
    protected static Vector2 DraggedCardSize()
    {
        if (dragged_ == null)
        {
            return Vector2.zero;
        }
        UINode node = dragged_.GetComponent<UINode>();
        return node != null ? node.frameSize : Vector2.zero;
    }

    /// <summary>Reports a tap on the card; a UIEventListener.VoidDelegate for the node's onClick.</summary>
    protected void OnClickCard(GameObject go)
    {
        actions.Emit<GameObject>(Event_OnClickCard, go);
    }

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            pressed_ = true;
            return;
        }
        pressed_ = false;
        if (!dragging_)
        {
            return;
        }
        dragging_ = false;
        actions.Emit<GameObject>(fromList_ ? Event_OnDropXCard : Event_OnDropCard, gameObject);
        if (dragged_ == this)
        {
            dragged_ = null;
        }
        TellCardDragged(null);
    }

    private void OnDrag(Vector2 delta)
    {
        if (!pressed_)
        {
            return;
        }
        if (!dragging_)
        {
            if (dragged_ != null || !CanDragCard())
            {
                return;
            }
            dragging_ = true;
            dragged_ = this;
            fromList_ = InScrollingList();
            TellCardDragged(this);
            actions.Emit<GameObject>(fromList_ ? Event_OnDragXStartCard : Event_OnDragStartCard, gameObject);
            if (!dragging_)
            {
                return;
            }
        }
        TellCardDragged(this);
        actions.Emit<GameObject, Vector2>(fromList_ ? Event_OnDragingXCard : Event_OnDragingCard, gameObject, delta);
    }

    /// <summary>Whether the card lies in a list that scrolls (a UIPanel with dragPanel above it).</summary>
    private bool InScrollingList()
    {
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel != null && panel.dragPanel)
            {
                return true;
            }
        }
        return false;
    }

    private static void TellCardDragged(DataLinkCardBase card)
    {
        shown_.RemoveAll(delegate(DataLinkCardBase link) { return link == null; });
        foreach (DataLinkCardBase link in shown_.ToArray())
        {
            if (link != null)
            {
                link.OnCardDragged(card);
            }
        }
    }
}
