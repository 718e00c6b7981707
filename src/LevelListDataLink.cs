/*
 * Feeds an array of areas into the scroll list on the same node and links each row to a
 * LevelDataLink in reverse order, so row 0 shows the last array element. The array length is kept
 * from the last update, and the enter-level callback is copied into each row as it is linked.
 */
using UnityEngine;
using FC.UI;
using FC;
using Newtonsoft.Json.Linq;

public class LevelListDataLink : UIDataListLink {

    public FC.Action<string> SendEnterLevelMsg;
    /// <summary>
    /// Hands the data unchanged to UIScrollList; mLevelCount changes only when the data is a
    /// JArray.
    /// </summary>
    public override void OnDataChanged(object data) {
        
        JToken obj = data as JToken;
        UIScrollList scrollList = GetComponent<UIScrollList>();

        if (scrollList != null) {
            scrollList.SetData(data);
        }

        JArray areaArray = data as JArray;

        if (areaArray != null) {                
            mLevelCount = areaArray.Count;
        }         
    }

    public static LevelListDataLink Link(UINode go, string dsID, string path) 
    {
        LevelListDataLink dataLink = go.GetComponent<LevelListDataLink>();
        if (dataLink == null) {
            dataLink = go.gameObject.AddComponent<LevelListDataLink>();
        }       
        dataLink.dataStoreID = dsID;
        dataLink.dataPath = path;
        dataLink.Sync();
        return dataLink;   
    }

    /// <summary>
    /// Does nothing if the node has no LevelListDataLink. Rows copy the delegate when they are
    /// linked, so rows linked earlier keep their old callback.
    /// </summary>
    public static void SetEnterLevelMsg(UINode go, Action<string> cal) {
        LevelListDataLink tempLink = go.GetComponent<LevelListDataLink>();
        if (tempLink != null) {
            tempLink.SendEnterLevelMsg = cal;
        }
    }

    public override void LinkListItem(UINode go, int index)
    {
        // With 5 areas, row 0 maps to element 4 and row 4 to element 0.
        int nIndex = mLevelCount - index - 1;
        LevelDataLink tempLink = LevelDataLink.Link(go, dataStoreID, dataPath + "[" + nIndex + "]", nIndex);
        tempLink.SendEnterLevelMsg = SendEnterLevelMsg;
        tempLink.itemDataPath = "areas[" + nIndex + "].card";
        tempLink.Sync();
    }
    int mLevelCount;
}
