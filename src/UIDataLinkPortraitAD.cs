/*
 * Same binding as UIDataLinkPortrait, except that Link also sets the card image type to CardAD
 * before syncing and takes no direct card id.
 */
using UnityEngine;

using FC;
using FC.DS;
using FC.UI;

public class UIDataLinkPortraitAD : DataLinkPortraitBase
{
    /// <summary>
    /// Raises the data changed event.
    /// sync only effect ds
    /// </summary>
    public override void OnDataChanged(DataStore ds)
    {
        if (node_ == null)
            node_ = gameObject.GetComponent<UINode>();
        
        if (node_ == null)
            return;
        
        object cid = ds.GetValue(dataPath_);
        SetPortrait(cid, node_, string.Empty, string.Empty);

        SetEventListener(ds, dataPath_);
    }

    public static UIDataLinkPortraitAD Link(UINode go, string dsID, string path)
    {
        UIDataLinkPortraitAD dl = go.GetComponent<UIDataLinkPortraitAD>();
        if (dl == null)
        {
            dl = go.gameObject.AddComponent<UIDataLinkPortraitAD>();
        }
        dl.dataStoreID = dsID;
        dl.dataPath = path;
        // Set before Sync, so the first draw already uses this image type.
        dl.cardImageType = CardAD;
		dl.Sync ();
        return dl;
    }
} // end class
