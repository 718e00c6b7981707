using FC.DS;
using FC.UI;
using UnityEngine;

/// <summary>
/// The bag list of the inventory screen: one slot (InventoryItemDataLink) per element of the
/// array at its path (the item stacks, or the gifts). Its size follows the array while
/// useDataStoreCount is set (the item stacks come padded to the bag's capacity); otherwise it
/// is the count SetDataCount gave (the gift box shows maxGift slots, the gifts first). The slot
/// of the screen's selection is ringed; a touch on a slot selects it on the screen.
/// </summary>
public class InventoryDataListLink : UIGeneralListLink
{
    /// <summary>The inventory screen, told of slot touches and drags.</summary>
    public GameInventoryState parent;

    /// <summary>True: the list has as many slots as the array; false: as SetDataCount says.</summary>
    public bool useDataStoreCount = true;

    private int mDataCount = -1;
    private int mHighLight = -1;

    public static InventoryDataListLink Link(UINode node, string dsID, string path)
    {
        InventoryDataListLink link = node.GetComponent<InventoryDataListLink>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<InventoryDataListLink>();
        }
        link.node_ = node;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    private bool FollowsStore
    {
        get { return useDataStoreCount || mDataCount < 0; }
    }

    /// <summary>
    /// Sets the number of slots (-1: as many as the array). Unless the list follows the array,
    /// the slots are made at once; sync also reads the store again.
    /// </summary>
    public void SetDataCount(int count, bool sync)
    {
        mDataCount = count;
        if (!FollowsStore)
        {
            UIListBase list = FindList();
            if (list != null)
            {
                list.count = count;
            }
        }
        if (sync)
        {
            Sync();
        }
    }

    public override void OnDataChanged(DataStore ds)
    {
        object data = ds.GetValue(dataPath);
        OnDataChanged(data);
        UIListBase list = FindList();
        if (list != null)
        {
            list.count = FollowsStore ? UIListBase.CountOf(data) : mDataCount;
        }
    }

    public override void LinkListItem(UINode item, int index)
    {
        InventoryItemDataLink slot = InventoryItemDataLink.LinkMe(item, dataStoreID, ItemPath(index), index);
        slot.list = this;
        bool selected = parent != null && index == parent.currentSelect && slot.hasContent;
        slot.ShowHighLight(selected);
        if (selected)
        {
            mHighLight = index;
        }
        else if (mHighLight == index)
        {
            mHighLight = -1;
        }
    }

    /// <summary>Takes the ring off the slot that shows it.</summary>
    public void HideLastHighLight()
    {
        InventoryItemDataLink slot = SlotAt(mHighLight);
        if (slot != null)
        {
            slot.ShowHighLight(false);
        }
        mHighLight = -1;
    }

    /// <summary>Rings the slot of the screen's selection (none when it is empty or out of the list).</summary>
    public void AutoSelect()
    {
        HideLastHighLight();
        int index = parent != null ? parent.currentSelect : -1;
        InventoryItemDataLink slot = SlotAt(index);
        if (slot != null && slot.hasContent)
        {
            slot.ShowHighLight(true);
            mHighLight = index;
        }
    }

    /// <summary>A slot was touched: an empty one does nothing, another becomes the selection.</summary>
    public void OnItemClicked(InventoryItemDataLink slot)
    {
        if (slot == null || !slot.hasContent)
        {
            return;
        }
        HideLastHighLight();
        slot.ShowHighLight(true);
        mHighLight = slot.index;
        if (parent != null)
        {
            parent.OnItemClick(slot.index, slot);
        }
    }

    /// <summary>A slot is dragged: the list scrolls.</summary>
    public void OnItemDrag(Vector2 delta)
    {
        if (parent != null)
        {
            parent.OnItemDrag(delta);
        }
    }

    private InventoryItemDataLink SlotAt(int index)
    {
        UIListBase list = FindList();
        UINode item = list != null ? list.GetItem(index) : null;
        return item != null ? item.GetComponent<InventoryItemDataLink>() : null;
    }
}
