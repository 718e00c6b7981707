using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// A combo slot of the versus screen: a list node bound to one combo (or an array of combos) at
/// its path. The list gets one item per combo, each with a link of the item type bound to its
/// combo and sharing this link's actions; a slot whose path holds nothing has no items. A slot
/// that is not a list node shows the combo on the node itself.
/// </summary>
public class UIDataLinkBattleComboList : UIGeneralListLink
{
    private System.Type itemType_;
    private bool isArray_;

    public static UIDataLinkBattleComboList Link<TItem>(UINode node, string dsID, string path) where TItem : UIDataLink
    {
        UIDataLinkBattleComboList link = node.GetComponent<UIDataLinkBattleComboList>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<UIDataLinkBattleComboList>();
        }
        link.node_ = node;
        link.itemType_ = typeof(TItem);
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(DataStore ds)
    {
        object value = ds.GetValue(dataPath_ ?? string.Empty);
        JArray array = value as JArray;
        isArray_ = array != null;
        int count = 0;
        if (isArray_)
        {
            count = array.Count;
        }
        else if (value != null && !(value is JValue && ((JValue)value).Type == JTokenType.Null))
        {
            count = 1;
        }

        UIListBase list = FindList();
        if (list != null)
        {
            list.count = count;
        }
        else if (count > 0 && node_ != null)
        {
            LinkListItem(node_, 0);
        }
    }

    public override void LinkListItem(UINode item, int index)
    {
        if (itemType_ == null || item == null)
        {
            return;
        }
        UIDataLink link = item.GetComponent(itemType_) as UIDataLink;
        if (link == null)
        {
            link = item.gameObject.AddComponent(itemType_) as UIDataLink;
        }
        link.dataStoreID = dataStoreID_;
        link.dataPath = isArray_ ? ItemPath(index) : dataPath_;
        link.actions = actions;
        link.Sync();
    }
}
