/*
 * Drives the ranking grid from a JSON array. The array length sets the grid's row count, and each
 * row is bound through CityEventRankItemDataLink to one element, using the same score id and
 * parent dialog.
 */
using UnityEngine;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CityEventRankItemListDataLink : UIDataListLink 
{
    UIGrid mRankRoot;
    public int getScoreId
    {
        get { return mScoreId; }
    }

    private int mScoreId;
    private CityEventRankDialogState mParent;

    public override void LinkListItem(UINode go, int index)
    {
        // The element path is the list path plus the index, e.g. "top" and index 2 give "top[2]".
        // Link has already synced, so this Sync runs a second time.
        var link = CityEventRankItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]", mScoreId, mParent);
        link.Sync();
    }

    public override void OnDataChanged(object data)
    {
        var node = data as JArray;
        // Any data that is not a JArray leaves the row count unchanged.
        if(node != null)
        {
            mRankRoot.count = node.Count;
        }
    }

    public static CityEventRankItemListDataLink Link(UINode go, string dsID, string path,int scoreId, CityEventRankDialogState parent)
    {
        CityEventRankItemListDataLink link = go.GetComponent<CityEventRankItemListDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<CityEventRankItemListDataLink>();
        }
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.mRankRoot = go.GetUINode("RankingItemList") as UIGrid;
        link.mScoreId = scoreId;
        link.mParent = parent;
        link.Sync();
        return link;
    }
}
