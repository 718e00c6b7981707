/*
 * Drives the quest world map list. When the array at dataPath changes, each row position is mapped
 * to a map slot: 98 for "cityEvent", 99 for "guild", and consecutive city indices for every other
 * row; then the UICollection item count is reset and set to the row count. LinkListItem binds an
 * item at a row index to a QuestCiytItemListDataLink with that slot, passes on SendAreaMsg, and
 * remembers the city event item so SetCityEventCenter can center the drag panel on it.
 */
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System;

/// <summary>
/// 这个是主城堡界面任务大地图显示的Data Link
/// </summary>
public class QuestMainDataLink : UIGeneralListLink
{
    /// <summary>
    /// Callback handed to each item link in LinkListItem.
    /// </summary>
    public delegate void SendAreaMsg_(string param, string cityMapType = "");

    public SendAreaMsg_ SendAreaMsg;

    private UIDragPanel mQuestPanelNode;
    private QuestCiytItemListDataLink mCityEventItem;

    /// <summary>
    /// Row index in the data array mapped to its map slot.
    /// </summary>
    private Dictionary<int, int> mIndexMap = new Dictionary<int, int>();  

    /// <summary>
    /// The value at dataPath is processed first, so mIndexMap is rebuilt before the base list
    /// handling runs.
    /// </summary>
    public override void OnDataChanged(DataStore ds)
    {
        this.OnDataChanged(ds.GetValue(this.dataPath));
        base.OnDataChanged(ds);  
    }  

    public override void OnDataChanged(System.Object data)
    {
        JToken row = data as JToken;
        if (row != null)
        {

            JArray items = row as JArray;
            if (items != null)
            {

                // get the first instance  
                UICollection coll = GetComponentInChildren<UICollection>();
                mIndexMap.Clear();

                if (coll != null)
                {
                    // The count is set to 0 here and to the row count after the map is rebuilt.
                    coll.itemCount = 0;
                }

                int actualCount = items.Count;
                string mapType;
                int cityIndex = 0;

                // Rows [city, cityEvent, city, guild] map as 0→0, 1→98, 2→1, 3→99; cities are
                // numbered only among non-special rows.
                for (int i = 0; i < actualCount; i++)
                {
                    // A row without mapType yields null and falls to the default branch as a city.
                    mapType = items[i].Value<string>("mapType");
                    switch (mapType)
                    {
                        case "cityEvent":
                            AddIndexMap(i, 98);
                            break;
                        case "guild":
                            AddIndexMap(i, 99);
                            break;
                        default:
                            AddIndexMap(i, cityIndex++);
                            break;
                    }
                }

                FC.Debug.Log("createitem is begin-------");
                if (coll != null)
                {
                    coll.itemCount = actualCount;
                }

            }
        }
    }

    /// <summary>
    /// A repeated index overwrites the earlier slot instead of throwing.
    /// </summary>
    private void AddIndexMap(int index, int mapIndex)
    {
        if (mIndexMap.ContainsKey(index))
        {
            mIndexMap[index] = mapIndex;
        }
        else
        {
            mIndexMap.Add(index, mapIndex);   
        }
    }

    public static QuestMainDataLink Link(UINode go, string dsID, string path)
    {
        QuestMainDataLink link = go.GetComponent<QuestMainDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<QuestMainDataLink>();
        }

        link.dataStoreID = dsID;
        link.dataPath = path;
        // Stays null when the node has no UIDragPanel, which OnDrag checks for.
        link.mQuestPanelNode = go.GetComponent<UIDragPanel>();

        link.Sync();
        return link;
    }

    public override void LinkListItem(UINode go, int index)
    {  
        // The item path is this path plus the index, e.g. "[2]"; the lookup throws if the index
        // was not mapped by the last data change.
        var link = QuestCiytItemListDataLink.Link(go, this.dataStoreID, this.dataPath + "[" + index + "]", index , this, mIndexMap[index]);
        link.SendAreaMsg = this.SendAreaMsg;
        if (mIndexMap[index] == 98)
        {
            mCityEventItem = link;
        }
        // Sync runs after SendAreaMsg is assigned, so the item has its callback when it first
        // updates.
        link.Sync();  
    }

    public void CenterPos(Vector2 pos)
    {
        UINode child = this.gameObject.GetComponent<UINode>().GetUINode("questpanelItems");
        if (child != null)
        {
            // The map is reset to the minimum scale before the panel is centered.
            child.scaleSize = new Vector2(QuestMainState.MinMapScale, QuestMainState.MinMapScale);
            child.UpdateSize();
        }    

        UIDragPanel panel = this.GetComponent<UIDragPanel>();
        if (panel != null)
        {
            panel.CenterPos(pos, true);
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (mQuestPanelNode != null)
        {
            mQuestPanelNode.OnDrag(delta);
        }
    }

    public void SycAllChild()
    {
        // Only active children are found by this GetComponentsInChildren overload.
        var links = this.gameObject.GetComponentsInChildren<QuestCiytItemListDataLink>();
        foreach (var linkitem in links)
        {
            linkitem.Sync();
        }
    }

    public void SetCityEventCenter()
    {
        // Does nothing until a "cityEvent" item has been linked.
        if (mCityEventItem != null)
        {
            CenterPos(mCityEventItem.GetCityPos());
        }
    }

    public void RefreshMap()
    {
        // Does nothing if the "questmain" state is missing or not a QuestMainState.
        QuestMainState ms = Facade.Instance.stateManager.GetState("questmain") as QuestMainState;
        if (ms != null)
        {
            ms.SendMapListMsg();
        }
    }
}
