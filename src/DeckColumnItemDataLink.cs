using FC.DS;
using FC.UI;
using UnityEngine;

/// <summary>
/// One slot of a squad column (a DeckColumnItemData), put on the column's list items by
/// DeckColumnDataLink. It shows the slot's card as a portrait (nothing for an empty slot or a second
/// cell), is the parameter of its node's UIEventListener, and reports taps and drags on the column's
/// actions (Event_OnClickCard, Event_OnDragStartCard, Event_OnDragingCard, Event_OnDropCard). While a
/// card is dragged, it works out whether the card is over it: the touch point lies on the slot, and
/// collisionArea is how much of the dragged card covers it; when the card leaves, the slot drops its
/// selection and highlight. On the team table the drag moves the whole column
/// (OnDragStartColumn, OnDragingColumn, OnDropColumn).
/// </summary>
public class DeckColumnItemDataLink : DataLinkPortraitBase
{
    /// <summary>The column the slot belongs to.</summary>
    internal DeckColumnDataLink column;

    private DeckColumnItemData data_;
    private bool inCollision_;
    private bool highLight_;

    /// <summary>Binds the slot node to the slot at path.</summary>
    internal static DeckColumnItemDataLink Link(UINode go, string dsID, string path, DeckColumnDataLink column)
    {
        DeckColumnItemDataLink link = go.GetComponent<DeckColumnItemDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<DeckColumnItemDataLink>();
        }
        link.node_ = go;
        link.column = column;
        link.actions = column.actions;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(DataStore ds)
    {
        if (node_ == null)
        {
            node_ = GetComponent<UINode>();
        }
        if (node_ == null)
        {
            return;
        }
        data_ = ds.GetValue(dataPath_) as DeckColumnItemData;
        SetPortrait(data_ != null && !data_.isFakeData ? data_.cardData : null, node_, string.Empty, string.Empty);

        UIEventListener listener = UIEventListener.Get(gameObject);
        listener.parameter = this;
        listener.onClick = OnClickSlot;

        inCollision_ = false;
        ShowHighLight(data_ != null && (data_.isAddSelected || data_.isReplaceSelected));
    }

    /// <summary>The slot shown, or null.</summary>
    public DeckColumnItemData GetData()
    {
        return data_;
    }

    /// <summary>Whether the card being dragged is over the slot now.</summary>
    public bool IsInCollision()
    {
        return inCollision_;
    }

    /// <summary>Marks the slot as the place the dragged card goes (node "slotHighLight" shown, the node shines).</summary>
    public void ShowHighLight(bool show)
    {
        highLight_ = show;
        ShowNodeHighLight(show, "slotHighLight");
    }

    /// <summary>The team table: the column of this slot starts following the finger.</summary>
    public void OnDragStartColumn()
    {
        if (column != null && column.table != null)
        {
            column.table.BeginMove(column);
        }
    }

    /// <summary>The team table: the column moves with the finger by delta (UI pixels).</summary>
    public void OnDragingColumn(Vector2 delta)
    {
        if (column != null && column.table != null)
        {
            column.table.Move(column, delta);
        }
    }

    /// <summary>The team table: the column lands on the column under the finger and the two swap places, or goes back.</summary>
    public void OnDropColumn()
    {
        if (column != null && column.table != null)
        {
            column.table.EndMove(column);
        }
    }

    /// <summary>A slot of a locked squad takes no taps.</summary>
    private void OnClickSlot(GameObject go)
    {
        if (column == null || column.isOpen)
        {
            OnClickCard(go);
        }
    }

    /// <summary>Any slot of an open squad can be dragged (the screens decide what an empty one does).</summary>
    protected override bool CanDragCard()
    {
        return data_ != null && (column == null || column.isOpen);
    }

    protected override void OnCardDragged(DataLinkCardBase card)
    {
        if (data_ == null)
        {
            return;
        }
        UINode node = node_ != null ? node_ : GetComponent<UINode>();
        bool over = card != null && node != null && node.HitTest(UICamera.lastTouchPosition);
        if (over)
        {
            inCollision_ = true;
            data_.collisionArea = CoveredArea(node);
            return;
        }
        data_.collisionArea = 0f;
        if (inCollision_)
        {
            inCollision_ = false;
            data_.isAddSelected = false;
            data_.isReplaceSelected = false;
            if (highLight_)
            {
                ShowHighLight(false);
            }
        }
    }

    /// <summary>The part of the slot's frame covered by the dragged card, centred on the touch point.</summary>
    private static float CoveredArea(UINode node)
    {
        Vector2 size = DraggedCardSize();
        Vector2 touch = UICamera.lastTouchPosition;
        Vector2 min = (Vector2)node.UIToWorldPoint(Vector2.zero);
        Vector2 max = min + node.frameSize;
        float w = Mathf.Min(max.x, touch.x + size.x / 2f) - Mathf.Max(min.x, touch.x - size.x / 2f);
        float h = Mathf.Min(max.y, touch.y + size.y / 2f) - Mathf.Max(min.y, touch.y - size.y / 2f);
        return w > 0f && h > 0f ? w * h : 0f;
    }
}
