using FC.UI;

/// <summary>
/// The inventory screen's bag header, linked to the player info: it shows how full the shown bag
/// is ("used/capacity" of the item slots or of the gift box, as the screen's inverntoryInfo
/// gives it), again whenever the player info changes or the screen asks (Sync, SetBagInfo).
/// The text goes to the node itself when it is a label, else to the first label under it.
/// </summary>
public class InventoryInfoDataLink : UIDataLink
{
    /// <summary>The inventory screen whose bag is shown.</summary>
    public GameInventoryState parent;

    private UILabel mLabel;

    public static InventoryInfoDataLink Link(UINode node, string dsID, string path)
    {
        InventoryInfoDataLink link = node.GetComponent<InventoryInfoDataLink>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<InventoryInfoDataLink>();
        }
        link.node_ = node;
        link.mLabel = node as UILabel;
        if (link.mLabel == null)
        {
            link.mLabel = node.GetComponentInChildren<UILabel>();
        }
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(object data)
    {
        if (parent != null)
        {
            SetBagInfo(parent.inverntoryInfo);
        }
    }

    /// <summary>Shows the bag's fill, e.g. "5/20".</summary>
    public void SetBagInfo(string info)
    {
        if (mLabel != null)
        {
            mLabel.text = info ?? string.Empty;
        }
    }
}
