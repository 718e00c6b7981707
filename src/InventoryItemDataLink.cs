using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One bag slot: an item stack of the inventory store ({type, subType, count}; type -1 is an
/// empty slot) or a gift of the gift box ({giftGid, type, id, count, getTime}), shown as an item
/// icon (CommonItemDataLink on the child "ItemIcon", or on the slot itself when it has none).
/// It keeps what the inventory screen reads of it (id, gift gid and time, name and description).
/// In the bag list a touch selects it and a drag scrolls the list; the same link shows the
/// selected slot in the side panel.
/// </summary>
public class InventoryItemDataLink : UIDataLink
{
    /// <summary>The slot's place in its list.</summary>
    public int index;

    /// <summary>The item id, or the card id of a gift; -1 for an empty slot.</summary>
    public int itemId = -1;

    /// <summary>The gift's gid; -1 when the slot is not a gift.</summary>
    public int giftGid = -1;

    /// <summary>When the gift was received (server time, as FC.Time.Now).</summary>
    public int getTime;

    public string itemName = string.Empty;

    public string itemDes = string.Empty;

    /// <summary>The bag list the slot is in (null for the side panel).</summary>
    public InventoryDataListLink list;

    private CommonItemDataLink mIcon;
    private bool mHasContent;

    /// <summary>Whether the slot holds an item or a gift.</summary>
    public bool hasContent
    {
        get { return mHasContent; }
    }

    /// <summary>Links the slot to the element at path; its fields are filled when this returns.</summary>
    public static InventoryItemDataLink LinkMe(UINode go, string dsID, string path, int index)
    {
        InventoryItemDataLink link = go.GetComponent<InventoryItemDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<InventoryItemDataLink>();
        }
        link.node_ = go;
        link.index = index;
        link.Clear();

        UINode icon = go.GetUINode("ItemIcon");
        UIReference reference = icon as UIReference;
        if (reference != null && reference.refObject != null)
        {
            icon = reference.refObject;
        }
        link.mIcon = CommonItemDataLink.Link(icon != null ? icon : go, dsID, path, false);

        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(object data)
    {
        Clear();
        JObject item = data as JObject;
        if (item == null)
        {
            return;
        }
        if (item["giftGid"] != null)
        {
            giftGid = IntOf(item, "giftGid");
            getTime = IntOf(item, "getTime");
            itemId = IntOf(item, "id");
            itemName = StringUtil.GetString("card.name." + itemId);
            itemDes = StringUtil.GetString("card.desc." + itemId);
            mHasContent = true;
        }
        else if (IntOf(item, "type") > 0)
        {
            itemId = IntOf(item, "subType");
            itemName = StringUtil.GetString("item.name." + itemId);
            itemDes = StringUtil.GetString("item.desc." + itemId);
            mHasContent = true;
        }
        if (!mHasContent)
        {
            ShowHighLight(false);
        }
    }

    /// <summary>Shows or hides the selection ring (an empty slot never shows it).</summary>
    public void ShowHighLight(bool show)
    {
        if (mIcon != null)
        {
            mIcon.ShowRing(show && mHasContent);
        }
    }

    private void Clear()
    {
        itemId = -1;
        giftGid = -1;
        getTime = 0;
        itemName = string.Empty;
        itemDes = string.Empty;
        mHasContent = false;
    }

    private void OnClick()
    {
        if (list != null)
        {
            list.OnItemClicked(this);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (list != null)
        {
            list.OnItemDrag(delta);
        }
    }

    /// <summary>The number at key; server values may be numbers or numeric strings.</summary>
    private static int IntOf(JObject item, string key)
    {
        JToken value = item[key];
        if (value == null || value.Type == JTokenType.Null)
        {
            return 0;
        }
        int result;
        return int.TryParse(value.ToString(), out result) ? result : 0;
    }
}
