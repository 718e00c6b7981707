/*
 * Binds a UINode to a card id in a data store so the node shows that card's portrait. Link
 * attaches the component to a node or reuses the one there, points it at a store and path, and
 * syncs it. On each data change it reads the id at the path, redraws, and registers its listener
 * on the store again.
 */
using UnityEngine;

using FC;
using FC.DS;
using FC.UI;

/// <summary>
/// card portrait datalink
/// </summary>
public class UIDataLinkPortrait : DataLinkPortraitBase
{
    /// <summary>
    /// Raises the data changed event.
    /// sync only effect ds
    /// </summary>
    public override void OnDataChanged(DataStore ds)
    {
        // node_ is looked up on first need; without a UINode, nothing is drawn.
        if (node_ == null)
            node_ = gameObject.GetComponent<UINode>();
        
        if (node_ == null)
            return;
        
        object cid = ds.GetValue(dataPath_);
        SetPortrait(cid, node_, string.Empty, string.Empty);

        SetEventListener(ds, dataPath_);
    }

    public static UIDataLinkPortrait Link(UINode go, string dsID, string path, int id = -1)
    {
        UIDataLinkPortrait dl = go.GetComponent<UIDataLinkPortrait>();
        if (dl == null)
        {
            dl = go.gameObject.AddComponent<UIDataLinkPortrait>();
        }
        dl.dataStoreID = dsID;
        dl.dataPath = path;
        // A positive id is drawn at once, and Sync then draws from the store path; the default -1
        // draws nothing directly.
        if (id > 0) dl.SetCardID(id);
		dl.Sync ();
        return dl;
    }

    public void SetCardID(int id)
    {
        if (node_ == null)
            node_ = gameObject.GetComponent<UINode>();
        
        if (node_ == null)
            return;

        SetPortrait(id, node_, string.Empty, string.Empty);
    }

} // end class
