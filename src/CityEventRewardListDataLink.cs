/*
 * Keeps the reward grid's row count equal to the length of the bound array and links each row to
 * its element through CityEventRewardItemDataLink.
 */
using UnityEngine;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CityEventRewardListDataLink : UIDataListLink 
{
    UIGrid mItemRoot;

    public override void LinkListItem(UINode go, int index)
    {
        // E.g. path "rewards" and index 0 give "rewards[0]"; Link has already synced, so this Sync
        // repeats it.
        var link = CityEventRewardItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]");
        link.Sync();
    }

    public override void OnDataChanged(object data)
    {
        var node = data as JArray;
        // A null grid, from a failed "RewardItemList" lookup, means the count is not set.
        if (node != null && mItemRoot != null) 
        {
            mItemRoot.count = node.Count;
        }
    }

    public static CityEventRewardListDataLink Link(UINode go, string dsID, string path)
    {
        CityEventRewardListDataLink link = go.GetComponent<CityEventRewardListDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<CityEventRewardListDataLink>();
        }
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.mItemRoot = go.GetUINode("RewardItemList") as UIGrid;
        link.Sync();
        return link;
    }
}
