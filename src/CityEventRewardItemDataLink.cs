/*
 * Fills one reward row: a label shows the element's rank range, and the nested item list under
 * "SmallItemList" is bound to the element's "extra" field.
 */
using UnityEngine;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CityEventRewardItemDataLink : UIDataLink 
{
    UILabel mRankRangeText;
    public override void OnDataChanged(object data)
    {
        var node = data as JToken;
        if(node != null)
        {
            // With lowRank 1 and highRank 10 the label reads "1-10"; a missing key yields null,
            // which concatenation treats as empty text.
            mRankRangeText.text = node.Value<string>("lowRank") + "-" + node.Value<string>("highRank");
        }
    }

    public static CityEventRewardItemDataLink Link(UINode go, string dsID, string path)
    {
        CityEventRewardItemDataLink link = go.GetComponent<CityEventRewardItemDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<CityEventRewardItemDataLink>();
        }
        link.dataStoreID = dsID;
        link.dataPath = path;
        // BindControl runs before Sync so the label exists when OnDataChanged fills it.
        link.BindControl(go, dsID, path);
        link.Sync();
        return link;
    }

    void BindControl(UINode go, string dsID, string path)
    {
        var minRankNode = go.GetUINode("MightNum");
        mRankRangeText = minRankNode as UILabel;
        var itemList = go.GetUINode("SmallItemList");
        // For the row path "rewards[0]" the nested list is bound to "rewards[0].extra".
        CommonItemListDataLink.Link(itemList, dsID, path + ".extra", false);
    }
}
