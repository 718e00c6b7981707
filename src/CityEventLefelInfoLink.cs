/*
 * Binds a city-event level panel to a JObject entry. The title, description, rank, score,
 * next-reward threshold and both coin textures come from "extraCityDetails", and the map id from
 * "id". The reward items bind to the sub-path ".extraCityDetails.nextReward" in the same store.
 * The timer shows "countdown", falls back to "hideCountdown", and is hidden when neither is
 * positive.
 */
using UnityEngine;
using FC.UI;
using Newtonsoft.Json.Linq;

public class CityEventLefelInfoLink : UIDataLink
{
    private UILabel mHaveNum;
    private UILabel mRankNum;
    private UILabel mTitleText;
    private UILabel mAreaDesText;
    private UINode  mOkButton;
    private UILabel mNextNeedNum;
    private UITexture mCoinTexture;
    private UITexture mCoinTexture2;
    private UITimer mTimer;
    private UITexture mCoin1;
    private UITexture mCoin2;

    private string mMapId;
    
    public object mParents;
    public void SetParent(object parent)
    {
        mParents = parent;
    }
    public override void OnDataChanged(object data)
    {
        // Any exception while binding is logged, and fields not yet written keep their old values.
        // For example, a missing "extraCityDetails" leaves cityInfo null and stops at the title.
        try
        {
            var obj = data as JObject;
            if (obj != null)
            {
                var cityInfo = obj.SelectToken("extraCityDetails") as JObject;
                mTitleText.text = cityInfo.Value<string>("name");
                mAreaDesText.text = cityInfo.Value<string>("des");
                mRankNum.text = cityInfo.Value<string>("rank");
                mHaveNum.text = cityInfo.Value<string>("score");
                
                mMapId = obj.Value<string>("id");
                mNextNeedNum.text = cityInfo.Value<string>("nextRewardScore");
                int scoreId = cityInfo.Value<int>("scoreId");
                mCoinTexture.SetOTAData(UIHelper.GetCityEventOTAPath(scoreId));
                mCoinTexture2.SetOTAData(UIHelper.GetCityEventOTAPath(scoreId));
                
                // Re-enabled on each bind so a timer hidden by an earlier entry can show again.
                mTimer.gameObject.SetActive(true);
                var totalTime = cityInfo.Value<int>("countdown");
                // For example, countdown 0 with hideCountdown 3600 shows 3600; if both are 0, the
                // timer is hidden.
                if (totalTime > 0)
                {
                    mTimer.SetTimer((float)totalTime, UITimer.TimerFormat.Full);
                }
                else
                {
                    totalTime = cityInfo.Value<int>("hideCountdown");
                    if (totalTime > 0)
                    {
                        mTimer.SetTimer((float)totalTime, UITimer.TimerFormat.Full);
                    }
                    else
                    {
                        mTimer.gameObject.SetActive(false);
                    }

                }

            }
        }catch(System.Exception e)
        {
            FC.Debug.LogError("LevelInfoDataLink errorDes is " + e.Message + "stack is " + e.StackTrace);
        }

    }
    /// <summary>
    /// Finds or adds the component and caches widgets by node name. This must happen before Sync
    /// because OnDataChanged writes to these fields.
    /// </summary>
    public static CityEventLefelInfoLink Link(UINode go, string dsID, string path)
    {
        CityEventLefelInfoLink com = go.GetComponent<CityEventLefelInfoLink>();
        if(com == (CityEventLefelInfoLink)null)
        {
            com = go.gameObject.AddComponent<CityEventLefelInfoLink>();
        }

        com.mHaveNum = go.GetUINode("qm_citylevel_havenum") as UILabel;
        com.mRankNum = go.GetUINode("qm_citylevel_ranknum") as UILabel;
        com.mTitleText = go.GetUINode("qm_citylevel_title_txt") as UILabel;
        com.mAreaDesText = go.GetUINode("qt_citylevel_intro") as UILabel;
        com.mNextNeedNum = go.GetUINode("qm_cityevent_alreadneednum") as UILabel;
        com.mCoinTexture = go.GetUINode("qm_citycointexture") as UITexture;
        com.mCoinTexture2 = go.GetUINode("qm_citycointexture2") as UITexture;
        com.mTimer = go.GetUINode("qm_cityevent_timer") as UITimer;

        com.mOkButton = go.GetUINode("qm_cityevent_rewardbtn");
        UIEventListener.Get(com.mOkButton.gameObject).onClick = com.OnClickReward;

        var tempNode = go.GetUINode("ql_cityreward_item_root");
        CommonItemListDataLink.Link(tempNode, dsID, path + ".extraCityDetails.nextReward");
        
        com.mCoin1 = go.GetUINode("qm_citycointexture") as UITexture;
        com.mCoin2 = go.GetUINode("qm_citycointexture2") as UITexture;
        
        com.dataStoreID = dsID;
        com.dataPath = path;
        com.Sync();
        return com;
    }

    void OnClickReward(GameObject go)
    {
    }
}
