/*
 * Binds a list in the UI to an array in a data store, making each row a CommonItemDataLink for one
 * element. Link stores store id, path and click flag, then calls Sync. LinkListItem sets each
 * row's parent and index so card clicks return through OnItemClick.
 */
using System;
using UnityEngine;
using FC.DS;
using FC;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CommonItemListDataLink : UIGeneralListLink
{
    private bool mClick = false;

    public FC.Action<int, DeckItemVO> ItemClickFunction;

    public static CommonItemListDataLink Link(UINode go, string dsID, string path, bool click = false)
    {
        CommonItemListDataLink uiDataLink = go.GetComponent<CommonItemListDataLink>();
        if (uiDataLink == null)
        {
            uiDataLink = go.gameObject.AddComponent<CommonItemListDataLink>();
        }
        uiDataLink.dataStoreID = dsID;
        uiDataLink.dataPath = path;
        uiDataLink.mClick = click;
        uiDataLink.Sync();     

        return uiDataLink;
    }

    public override void LinkListItem(UINode go, int index)
    {     
        // Row paths take the form path[index], e.g. "rewards[2]".
        CommonItemDataLink dataLink = CommonItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]", mClick);
        dataLink.mParent = this;
        dataLink.mIndex = index;
        dataLink.Sync();      
    }

    /// <summary>
    /// Does nothing when no ItemClickFunction is assigned.
    /// </summary>
    public void OnItemClick(int index, DeckItemVO vo)
    {
        if (ItemClickFunction != null)
        {
            ItemClickFunction.Invoke(index,vo);
        }
    }
}
