/*
 * Binds one ranking row, either a grid entry or the self row, to a JSON object in a data store and
 * fills rank, name, points and an icon. Link reuses or adds the component, records store id, path,
 * score id and parent dialog, finds the child controls, then Sync pushes the current data into
 * OnDataChanged. The view button passes this row's uid back to the dialog.
 */
using UnityEngine;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CityEventRankItemDataLink : UIDataLink 
{
	public const string Event_ClickView = "ClickView";

    UILabel mRankValue;
    UILabel mPlayerName;
    UILabel mPointValue;
    UINode mViewBtn;
    /// <summary>
    /// Kept from the last data so a later view click can report which player the row shows.
    /// </summary>
    private int mUid;
    private FC.UI.UITexture mCoin;
    private int mScoreId;
    private CityEventRankDialogState mParent;

    public override void OnDataChanged(object data)
    {
        var node = data as JToken;
        // Data that is null or not a JToken leaves the labels and icon as they were.
        if(node != null)
        {
            mRankValue.text = node.Value<string>("rank");
            mPlayerName.text = node.Value<string>("name");
            mPointValue.text = node.Value<string>("points");
            mUid = node.Value<int>("uid");
            // Guild rows use a fixed icon and hide the view button. Other rows take the icon path
            // from the score id, so every row in one reply shares one icon.
            if(mParent.guildMode)
            {
                mCoin.SetOTAData("ArtOTA/CityEvent/iconmight", string.Empty);
                mViewBtn.gameObject.SetActive(false);
            }
            else 
            {
                mCoin.SetOTAData(UIHelper.GetCityEventOTAPath(mScoreId), string.Empty);
                mViewBtn.gameObject.SetActive(true);
            }
        }
    }

    void BindControl(UINode go, string dsID, string path)
    {
        UINode temp = go.GetUINode("RankValue");
        mRankValue = temp as UILabel;
        temp = go.GetUINode("PlayerName");
        mPlayerName = temp as UILabel;
        temp = go.GetUINode("MightValue");
        mPointValue = temp as UILabel;
        temp = go.GetUINode("IconResource");
        mCoin = temp as FC.UI.UITexture;
        mViewBtn = go.GetUINode("VewPlayer");
        // Uses = rather than +=, so relinking the same node replaces the handler instead of adding
        // another.
        UIEventListener.Get(mViewBtn.gameObject).onClick = OnViewPlayer;
    }

    public static CityEventRankItemDataLink Link(UINode go, string dsID, string path, int scoreId, CityEventRankDialogState parent)
    {
        CityEventRankItemDataLink link = go.GetComponent<CityEventRankItemDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<CityEventRankItemDataLink>();
        }
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.mScoreId = scoreId;
        link.mParent = parent;
        // BindControl must run before Sync, because OnDataChanged writes to the labels it finds;
        // the other order would hit null fields.
        link.BindControl(go, dsID, path);
        link.Sync();

        return link;
    }

    void OnViewPlayer(GameObject go)
    {
        if (mParent != null)
        {
            mParent.OnViewPlayer(mUid.ToString());   
        }
    }
}
