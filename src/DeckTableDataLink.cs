using System.Collections.Generic;
using FC.UI;
using UnityEngine;

/// <summary>
/// The team table of the party screen: a list node whose items are the squad columns, bound to the
/// column array at the path (DeckTableData's "tableData"). Each item gets a DeckColumnDataLink (on
/// "tableData[i].itemDatas"; a locked squad's column is closed) sharing this link's actions, so the screen hears
/// every slot's taps and drags here. A column dragged by one of its slots follows the finger and,
/// let go over another open column's drop area, the two swap places on the screen; GetCurDeckIds then
/// reads the team in the order shown.
/// </summary>
public class DeckTableDataLink : UIGeneralListLink
{
    private string collisionAreaId_;
    private DeckColumnDataLink moving_;
    private Vector2 movingHome_;

    public static DeckTableDataLink Link(UINode go, string dsID, string path, string collisionAreaId)
    {
        DeckTableDataLink link = go.GetComponent<DeckTableDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<DeckTableDataLink>();
        }
        link.node_ = go;
        link.collisionAreaId_ = collisionAreaId;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void LinkListItem(UINode item, int index)
    {
        DeckColumnDataLink column = item.GetComponent<DeckColumnDataLink>();
        if (column == null)
        {
            column = item.gameObject.AddComponent<DeckColumnDataLink>();
        }
        column.table = this;
        column.actions = actions;
        DeckColumnDataLink.Link(item, dataStoreID_, ItemPath(index) + ".itemDatas", collisionAreaId_, index, true);
    }

    /// <summary>The gids of the twelve slots, column by column in the order the columns show (-1: empty).</summary>
    public string[] GetCurDeckIds()
    {
        List<DeckColumnDataLink> columns = Columns();
        columns.Sort(delegate(DeckColumnDataLink a, DeckColumnDataLink b)
        {
            Vector2 pa = TopLeft(a);
            Vector2 pb = TopLeft(b);
            if (Mathf.Abs(pa.y - pb.y) > 0.5f)
            {
                return pa.y.CompareTo(pb.y);
            }
            return pa.x.CompareTo(pb.x);
        });
        List<string> ids = new List<string>();
        foreach (DeckColumnDataLink column in columns)
        {
            ids.AddRange(column.GetSlotIds());
        }
        return ids.ToArray();
    }

    /// <summary>A slot of the column was picked up: the column starts following the finger.</summary>
    internal void BeginMove(DeckColumnDataLink column)
    {
        if (moving_ != null && moving_ != column)
        {
            EndMove(moving_);
        }
        UINode node = column.node;
        if (node == null || !column.isOpen)
        {
            return;
        }
        moving_ = column;
        movingHome_ = node.position;
        SetColumnAlpha(column, 0.5f);
    }

    /// <summary>The finger moved by delta (UI root pixels): so does the column.</summary>
    internal void Move(DeckColumnDataLink column, Vector2 delta)
    {
        if (moving_ != column)
        {
            return;
        }
        UINode node = column.node;
        UINode parent = node.parent;
        if (parent == null)
        {
            node.position = node.position + delta;
            return;
        }
        Vector3 at = node.UIToWorldPoint(Vector2.zero);
        node.position = node.position + (parent.WorldToUIPoint(at + (Vector3)delta) - parent.WorldToUIPoint(at));
    }

    /// <summary>
    /// The column was let go: over the drop area of another open column (the touch point on it) the
    /// two swap places; anywhere else it goes back.
    /// </summary>
    internal void EndMove(DeckColumnDataLink column)
    {
        if (moving_ != column)
        {
            return;
        }
        moving_ = null;
        UINode node = column.node;
        SetColumnAlpha(column, 1f);
        DeckColumnDataLink target = null;
        foreach (DeckColumnDataLink other in Columns())
        {
            UINode area = other.CollisionArea();
            if (other != column && other.isOpen && area != null && area.HitTest(UICamera.lastTouchPosition))
            {
                target = other;
                break;
            }
        }
        if (target == null)
        {
            node.position = movingHome_;
            return;
        }
        UINode targetNode = target.node;
        node.position = targetNode.position;
        targetNode.position = movingHome_;
    }

    /// <summary>The column links, in list order.</summary>
    private List<DeckColumnDataLink> Columns()
    {
        List<DeckColumnDataLink> columns = new List<DeckColumnDataLink>();
        UIListBase list = FindList();
        if (list == null)
        {
            return columns;
        }
        foreach (UINode item in list.GetChilds())
        {
            DeckColumnDataLink column = item != null ? item.GetComponent<DeckColumnDataLink>() : null;
            if (column != null)
            {
                columns.Add(column);
            }
        }
        return columns;
    }

    private static Vector2 TopLeft(DeckColumnDataLink column)
    {
        UINode node = column.node;
        return node != null ? (Vector2)node.UIToWorldPoint(Vector2.zero) : Vector2.zero;
    }

    private static void SetColumnAlpha(DeckColumnDataLink column, float alpha)
    {
        foreach (DeckColumnItemDataLink item in column.GetItems())
        {
            item.SetAlpha(alpha);
        }
    }
}
