/*
 * Binds leaderboard rows and sort-key buttons from a data store. A row is a JObject: one whose
 * showMore field is true becomes a placeholder that emits the show-more event. Any other row shows
 * its rank, its name and the field named by the shared static property, and emits the guild's id
 * when clicked. Sort-key items show a localized label and emit their LeaderBoardSortKey when
 * clicked.
 */
using FC.UI;
using FC;

using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class GuildLeaderBoardItemDataLink : UIDataLink
{
    public const string Event_LB_ClickNormalPal = "LBClickNormalPal";
    public const string Event_LB_LeaderClickShowMore = "LBClickShowMore";

    private JObject itemData;

    /// <summary>
    /// Shared by every row: the name of the JSON field shown in the property label. Rows read it
    /// when they bind, so a change affects only rows bound afterwards.
    /// </summary>
    public static string property = string.Empty;

    public override void OnDataChanged(object data)
    {
        itemData = data as JObject;

        if (itemData == null)
        {
            return;
        }

        UINode itemNode = GetComponent<UINode>();
        UINode showMoreNode = itemNode.GetUINode("Showmore");
        UINode normalItemNode = itemNode.GetUINode("NormalPal");

        // The token check makes rows without a showMore field count as normal rows.
        if (itemData.SelectToken("showMore") != null && itemData.Value<bool>("showMore"))
        {
            showMoreNode.gameObject.SetActive(true);
            normalItemNode.gameObject.SetActive(false);

            // The click handler sits on the row's own object and is replaced on each change, so a
            // reused row switches behaviour along with its kind.
            UIEventListener listener = UIEventListener.Get(gameObject);
            listener.onClick = ShowMoreGuildInfo;
        }
        else
        {
            showMoreNode.gameObject.SetActive(false);
            normalItemNode.gameObject.SetActive(true);

            UILabel index = itemNode.GetUINode("index") as UILabel;
            index.SetData(itemData.Value<string>("rank"));

            UILabel name = itemNode.GetUINode("name") as UILabel;
            name.SetData(itemData.Value<string>("name"));

            UILabel might = itemNode.GetUINode("property") as UILabel;
            might.SetData(itemData.Value<string>(property));

            UIEventListener listener = UIEventListener.Get(gameObject);
            listener.onClick = GetOtherGuildInfo;
        }
    }

    private void GetOtherGuildInfo(GameObject obj)
    {
        if (itemData == null)
        {
            return;
        }
        actions.Emit<string>(Event_LB_ClickNormalPal, itemData.Value<string>("id"));
    }

    private void ShowMoreGuildInfo(GameObject obj)
    {
        actions.Emit(Event_LB_LeaderClickShowMore);
    }

    /// <summary>
    /// Reuses the existing link component or adds one, points it at the store ID and path, then
    /// calls Sync.
    /// </summary>
    public static GuildLeaderBoardItemDataLink DataLink(UINode go, string dsID, string path)
    {
        GuildLeaderBoardItemDataLink cell = go.GetComponent<GuildLeaderBoardItemDataLink>();

        if (cell == null)
        {
            cell = go.gameObject.AddComponent<GuildLeaderBoardItemDataLink>();
        }

        cell.dataStoreID = dsID;
        cell.dataPath = path;

        cell.Sync();

        return cell;
    }
}

public class GuildLeaderBoardSortKeyDataLink : UIDataLink
{
    public const string Event_SortKeyItemClick = "Event_SortKeyItemClick";

    private LeaderBoardSortKey itemData;

    public override void OnDataChanged(object data)
    {
        UINode itemNode = GetComponent<UINode>();
        if (itemNode == null)
        {
            return;
        }
        UILabel itemTF0 = itemNode.GetUINode("Ip_SortKey") as UILabel;
        // Null data leaves the label and the previous itemData unchanged, but the click handler is
        // still attached.
        if (data != null)
        {
            itemData = data as LeaderBoardSortKey;
            if (itemData == null)
            {
                return;
            }
            itemTF0.SetData(StringUtil.GetString(itemData.stringKey));
        }

        UIEventListener listener = UIEventListener.Get(this.gameObject);
        listener.onClick = OnClickItem;
    }

    private void OnClickItem(GameObject obj)
    {
        // Emits whichever itemData was bound last, or null if none has been bound.
        actions.Emit<LeaderBoardSortKey>(Event_SortKeyItemClick, itemData);
    }
}

class LeaderBoardSortKeys
{
    public List<LeaderBoardSortKey> keys;
}

public class LeaderBoardSortKey
{
    public string property = string.Empty;
    public string stringKey = string.Empty;

    public string id = string.Empty;
    public string name = string.Empty;
}
