using System.Collections.Generic;
using FC.DS;
using FC.UI;
using UnityEngine;

/// <summary>
/// One squad column: a list node whose items are the column's slots, bound to the slot array at the
/// path (a DeckColumnData's "itemDatas"). Each item gets a DeckColumnItemDataLink that shares this
/// link's actions, so the screen hears the slots' taps and drags here. The column's drop area is the
/// node named by collisionAreaId under it (the column node itself when the id is empty); it shines
/// while a card may be dropped on it. The column is open (its slots take taps and drags) when Link is
/// told so and the squad columnIndex is not locked (DeckProxy.IsSquadLocked).
/// </summary>
public class DeckColumnDataLink : UIGeneralListLink
{
    /// <summary>The team table the column is part of, or null for a column on its own.</summary>
    internal DeckTableDataLink table;

    private string collisionAreaId_;
    private bool isOpen_ = true;

    public static DeckColumnDataLink Link(UINode go, string dsID, string path, string collisionAreaId, int columnIndex, bool isOpen)
    {
        DeckColumnDataLink link = go.GetComponent<DeckColumnDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<DeckColumnDataLink>();
        }
        link.node_ = go;
        link.collisionAreaId_ = collisionAreaId;
        link.isOpen_ = isOpen && !DeckProxy.GetInstance().IsSquadLocked(columnIndex);
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    /// <summary>Whether the column is open (its slots take taps and drags).</summary>
    internal bool isOpen
    {
        get { return isOpen_; }
    }

    /// <summary>The column node.</summary>
    internal UINode node
    {
        get { return node_ != null ? node_ : GetComponent<UINode>(); }
    }

    public override void LinkListItem(UINode item, int index)
    {
        DeckColumnItemDataLink.Link(item, dataStoreID_, ItemPath(index), this);
    }

    /// <summary>The slot links, in slot order.</summary>
    public List<DeckColumnItemDataLink> GetItems()
    {
        List<DeckColumnItemDataLink> items = new List<DeckColumnItemDataLink>();
        UIListBase list = FindList();
        if (list == null)
        {
            return items;
        }
        foreach (UINode item in list.GetChilds())
        {
            DeckColumnItemDataLink link = item != null ? item.GetComponent<DeckColumnItemDataLink>() : null;
            if (link != null)
            {
                items.Add(link);
            }
        }
        return items;
    }

    /// <summary>The drop area of the column (what the card cursor is checked against), or null.</summary>
    public GameObject GetCollisionAreaObj()
    {
        UINode area = CollisionArea();
        return area != null ? area.gameObject : null;
    }

    /// <summary>Shows that a card may be dropped on the column (node "columnHighLight" shown, the drop area shines).</summary>
    public void ShowHighLight(bool show)
    {
        UINode area = CollisionArea();
        if (area != null)
        {
            area.effect = show ? UINode.Effect.Shining : UINode.Effect.None;
        }
        UINode mark = node != null ? node.GetUINode("columnHighLight") : null;
        if (mark != null)
        {
            mark.gameObject.SetActive(show);
        }
    }

    /// <summary>The drop area node.</summary>
    internal UINode CollisionArea()
    {
        UINode column = node;
        if (column == null || string.IsNullOrEmpty(collisionAreaId_))
        {
            return column;
        }
        UINode area = column.GetUINode(collisionAreaId_);
        return area != null ? area : column;
    }

    /// <summary>The gids of the column's slots as the deck string has them: -1 for an empty slot or a second cell.</summary>
    internal List<string> GetSlotIds()
    {
        DeckColumnData column = new DeckColumnData();
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore(dataStoreID_);
        List<DeckColumnItemData> slots = ds != null ? ds.GetValue(dataPath_) as List<DeckColumnItemData> : null;
        if (slots != null)
        {
            column.itemDatas = slots;
        }
        return new List<string>(column.ToStr().Split(','));
    }
}
