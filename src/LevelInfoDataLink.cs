/*
 * Shows the summary panel of the current quest map from a JSON object: card collection count, step
 * progress, localized title and description, and the state of the completion reward. Link finds
 * the labels and the OK button, sets the button handler and syncs. The button hands the map id
 * from the last update to the QuestMainState given through SetParent.
 */
using FC;
using FC.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;


public class LevelInfoDataLink : UIDataLink {

    UILabel mCollectText;
    UILabel mProgressText;
    UILabel mTitleText;
    UILabel mAreaDesText;
    UILabel mFinishiText;
    UINode mOkButton;
    UILabel mOkText;
    string mMapId;
    /// <summary>
    /// Must hold a QuestMainState before OK is clicked; otherwise the cast in OnClickOk yields null
    /// and the call throws.
    /// </summary>
    public object mParents;

    public void SetParent(object parent)
    {
        this.mParents = parent;
    }

    public override void OnDataChanged(object data)
    {
        try {
            JObject obj = data as JObject;

            if (obj != null) {
                // The data must contain a "map" object; without it currentMap is null and the
                // update ends in the catch, with the error logged.
                JObject currentMap = obj.SelectToken("map") as JObject;

                // For example, current_card "12" and total_card "40" display as "12/40".
                mCollectText.text = currentMap.Value<string>("current_card") + "/" + currentMap.Value<string>("total_card");
                mProgressText.text = currentMap.Value<string>("stepProgress") + "%";
                mMapId = currentMap.Value<string>("id");
                mTitleText.text = StringUtil.GetString("quest.map.name." + mMapId, string.Empty);
                mAreaDesText.text = StringUtil.GetString("quest.map.desc." + mMapId, string.Empty);
                // 0 shows the unclaimed text and 1 the claimed text, both with the OK button
                // hidden; 2 clears the text and shows the button. Any other value leaves the panel
                // as it was.
                int nAreaFinish = obj.Value<int>("claimFullRewards");

                if (nAreaFinish == 0) {
                    mFinishiText.text = StringUtil.GetString("quest.completionReward.unclaimed");
                    mOkButton.gameObject.SetActive(false);
                    mOkText.gameObject.SetActive(false);
                } else if (nAreaFinish == 1) {
                    mFinishiText.text = StringUtil.GetString("quest.completionReward.claimed");
                    mOkButton.gameObject.SetActive(false);
                    mOkText.gameObject.SetActive(false);
                } else if (nAreaFinish == 2) {
                    mFinishiText.text = string.Empty;
                    mOkButton.gameObject.SetActive(true);
                    mOkText.gameObject.SetActive(true);
                }                
            }
        } catch (System.Exception ex) {
            FC.Debug.LogError("LevelInfoDataLink errorDes is " + ex.Message + "stack is " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Reuses an existing component or adds one; the "qm_level_ok" node must exist, because it is
    /// dereferenced to attach the click handler.
    /// </summary>
    public static LevelInfoDataLink Link(UINode go, string dsID, string path) 
    {
        LevelInfoDataLink dataLink = go.GetComponent<LevelInfoDataLink>();
        if (dataLink == null) {
            dataLink = go.gameObject.AddComponent<LevelInfoDataLink>();
        }

        dataLink.mCollectText = go.GetUINode("qt_card_collection") as UILabel;
        dataLink.mProgressText = go.GetUINode("qt_level_progress") as UILabel;
        dataLink.mTitleText = go.GetUINode("qm_level_title_txt") as UILabel;
        dataLink.mAreaDesText = go.GetUINode("qt_level_intro") as UILabel;
        dataLink.mFinishiText = go.GetUINode("qm_level_finish_txt") as UILabel;
        dataLink.mOkButton = go.GetUINode("qm_level_ok");

        dataLink.mOkText = go.GetUINode("qm_level_ok_text") as UILabel;

        UIEventListener.Get(dataLink.mOkButton.gameObject).onClick = dataLink.OnClickOk;
        dataLink.dataStoreID = dsID;       
        dataLink.dataPath = path;
        dataLink.Sync();
        return dataLink;

    }

    /// <summary>
    /// Uses the map id stored by the most recent OnDataChanged.
    /// </summary>
    void OnClickOk(GameObject go) {
        QuestMainState parentState = mParents as QuestMainState;
        parentState.SendReciveReworadMsg(mMapId);
    }
}
