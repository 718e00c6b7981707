/*
 * Shows the player's AP, BP, experience and gold on the quest info panel. OnDataChanged copies a
 * snapshot of current and maximum AP/BP, recovery speeds and reference times into fields and draws
 * it. ApplyUpdate then projects AP and BP forward from that snapshot using the current time,
 * without changing the stored values, and shows a countdown to the next point. Link wires the
 * widgets, click handlers and a LevelTimerDataLink on the same node whose parent is set to this
 * link, hides the timers, and calls Sync last.
 */
using System;
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class QuestInfoPanelDataLink : UIDataLink
{
    private UILabel mAPTxt;
    private UILabel mBPTxt;
    private UILabel mExpTxt;

    private UILabel mGoldTxt;


    private UIProgressBar mAPProgress;
    private UIProgressBar mBPProgress;
    private UIProgressBar mExpProgress;

    private UITimer mBPTimer;
    private UITimer mAPTimer;

    private UINode mAPTimerBg;
    private UINode mBPTimerBg;

    /// <summary>
    /// Time units needed to recover one AP point; zero turns off projection in ApplyUpdate.
    /// </summary>
    private int mRecoverASSPeed;
    private int mRecoverBPSpeed;

    private int mRecoverAP;
    private int mRecoverBP;

    private int mCurrentAP;
    private int mCurrentBP;

    private int mMaxAP;
    private int mMaxBP;

    /// <summary>
    /// Reference time from which elapsed AP recovery is measured; bptime plays the same role for
    /// BP.
    /// </summary>
    private int aptime;
    private int bptime;

    public static QuestInfoPanelDataLink Link(UINode go, string dsID, string path)
    {
        QuestInfoPanelDataLink link = go.GetComponent<QuestInfoPanelDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<QuestInfoPanelDataLink>();
        }

        link.mAPTxt = go.GetUINode("APText") as UILabel;
        link.mBPTxt = go.GetUINode("BpTxt") as UILabel;
        link.mExpTxt = go.GetUINode("EXPTxt") as UILabel;
        link.mGoldTxt = go.GetUINode("goldNum") as UILabel;
        link.mAPProgress = go.GetUINode("APProgress") as UIProgressBar;
        link.mBPProgress = go.GetUINode("BPProgress") as UIProgressBar;
        link.mExpProgress = go.GetUINode("ExpProgress") as UIProgressBar;

        UIEventListener.Get(link.mExpProgress.gameObject).onClick = link.OnClickExp;
        UINode goldAdd = go.GetUINode("qe_gold_dest");
        UIEventListener.Get(goldAdd.gameObject).onClick = link.OnClickGold;

        UINode lvText = go.GetUINode("qe_level_text");
        // The level label is bound to the "playerinfo" store's "level" path rather than to this
        // link's row.
        UIGeneralNodeLink.Link(lvText, "playerinfo", "level", null);

        link.mAPTimer = go.GetUINode("APTimer") as UITimer;
        link.mBPTimer = go.GetUINode("BPTimer") as UITimer;
        link.mAPTimerBg = go.GetUINode("ApTimerBg");
        link.mBPTimerBg = go.GetUINode("BpTimerBg");
        LevelTimerDataLink tempLink = go.GetComponent<LevelTimerDataLink>();
        if (tempLink == null)
        {
            tempLink = go.gameObject.AddComponent<LevelTimerDataLink>();
        }

        tempLink.parent = link;
        // Both timers start hidden; ApplyUpdate shows them only while a stat is below its maximum
        // and recovering.
        link.mAPTimer.gameObject.SetActive(false);
        link.mAPTimerBg.gameObject.SetActive(false);
        link.mBPTimer.gameObject.SetActive(false);
        link.mBPTimerBg.gameObject.SetActive(false);
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(object data)
    {
     
        // Any exception, such as data that is not a JObject leaving row null, is caught and
        // logged, so the widgets can be left partly updated.
        try
        {
            
        JObject row = data as JObject;
        int exp = row.Value<int>("exp");
        int lastExp = row.Value<int>("lastExp");
        int nextExp = row.Value<int>("nextExp");
        mCurrentAP = row.Value<int>("curAP");
        mCurrentBP = row.Value<int>("curBP");
        mMaxAP = row.Value<int>("maxAP");
        mMaxBP = row.Value<int>("maxBP");
        mRecoverASSPeed = row.Value<int>("recoverAPSpeed");
        mRecoverBPSpeed = row.Value<int>("recoverBPSpeed");
        mRecoverAP = row.Value<int>("recoverAP");
        mRecoverBP = row.Value<int>("recoverBP");
        aptime = row.Value<int>("aptime");
        bptime = row.Value<int>("bptime");


        // Gold comes from PlayerInfoUtil, not from the row.
        mGoldTxt.text = (PlayerInfoUtil.gold).ToString();
        mAPTxt.text = mCurrentAP.ToString() + "/" + mMaxAP.ToString();
        mBPTxt.text = mCurrentBP.ToString() + "/" + mMaxBP.ToString();
        // Experience is shown relative to the current level: exp 150, lastExp 100, nextExp 300
        // gives "50/200" and a bar at 0.25.
        mExpTxt.text = (exp - lastExp).ToString() + "/" + (nextExp - lastExp).ToString();

        // The float cast avoids integer division; a maximum of 0 yields NaN or infinity instead of
        // throwing.
        mAPProgress.SetProgress((float)mCurrentAP / mMaxAP);
        mBPProgress.SetProgress((float)mCurrentBP / mMaxBP);
        mExpProgress.SetProgress((float)(exp - lastExp) / (nextExp - lastExp));

        updateApUI(mCurrentAP);
        updateBpUI(mCurrentBP);

        }
        catch (System.Exception e)
        {
            
            FC.Debug.LogError("QuestInfoPanelDataLink onDataChanged ErrorMsg is : " + e.Message + "stack " + e.StackTrace);
        }

        
    }

    public void ApplyUpdate()
    {

        // While GameStateFTE.IsInFte is set, nothing is projected and the timers keep their
        // current state.
        if (GameStateFTE.IsInFte)
        {
            return;
        }

        if (mCurrentAP < mMaxAP && mRecoverASSPeed != 0)
        {
            // Whole points recovered since aptime are added to the snapshot: curAP 10, speed 300
            // and 700 elapsed give 10 + 2 = 12.
            int updateAp = mCurrentAP + (FC.Time.Now - aptime) / mRecoverASSPeed;
            if (updateAp >= mMaxAP)
            {
                updateAp = mMaxAP;
                mAPTimer.gameObject.SetActive(false);
                mAPTimerBg.gameObject.SetActive(false);
            }
            else
            {
                // Visibility is checked on the background only; the timer and its background are
                // always toggled together.
                if (!mAPTimerBg.gameObject.activeSelf)
                {
                    mAPTimer.gameObject.SetActive(true);
                    mAPTimerBg.gameObject.SetActive(true);
                }

                // Time left until the next point: with speed 300 and 700 elapsed, 300 - (700 %
                // 300) = 200.
                int time = mRecoverASSPeed - ((FC.Time.Now - aptime) % mRecoverASSPeed);
                mAPTimer.SetTimerText(time);
            }

            updateApUI(updateAp);
        }
        else
        {
            mAPTimer.gameObject.SetActive(false);
            mAPTimerBg.gameObject.SetActive(false);
        }

        // Same projection as AP, using the BP speed and bptime.
        if (mCurrentBP < mMaxBP&& mRecoverBPSpeed != 0)
        {
            int updateBp = mCurrentBP + (FC.Time.Now - bptime) / mRecoverBPSpeed;

            if (updateBp >= mMaxBP)
            {
                mBPTimer.gameObject.SetActive(false);
                mBPTimerBg.gameObject.SetActive(false);
                updateBp = mMaxBP;
            }
            else
            {
                if (!mBPTimerBg.gameObject.activeSelf)
                {
                    mBPTimer.gameObject.SetActive(true);
                    mBPTimerBg.gameObject.SetActive(true);
                }

                int time = mRecoverBPSpeed - ((FC.Time.Now - bptime) % mRecoverBPSpeed);
                mBPTimer.SetTimerText(time);
            }

            updateBpUI(updateBp);
        }
        else
        {
            mBPTimer.gameObject.SetActive(false);
            mBPTimerBg.gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Shared by OnDataChanged and ApplyUpdate; the null checks let it run even if a widget was not
    /// found.
    /// </summary>
    private void updateApUI(int updateAp)
    {
        string ap = updateAp.ToString() + "/" + mMaxAP.ToString();
        if (mAPTxt != null)
        {
            mAPTxt.SetData(ap);
        }

        if (mAPProgress != null)
        {
            mAPProgress.SetProgress(((float) updateAp / mMaxAP));
        }


    }

    private void updateBpUI(int updateBp)
    {
        string bp =  updateBp.ToString() + "/" + mMaxBP.ToString();
        if (mBPTxt != null)
        {
            mBPTxt.SetData(bp);
        }
        if (mBPProgress != null)
        {
            mBPProgress.SetProgress(((float) updateBp / mMaxBP));
        }
        
    }



    //同角色信息界面，脱离彼此，尽可能降低LINK中与战斗实现的耦合
    public void WritePlayerInfo(string key, string val)
    {
        // If the "playerInfoUpdate" store does not exist the write is silently skipped.
        DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("playerInfoUpdate");
        if (ds != null)
        {
            ds.SetValue(key,val);
        }
    }

    private void OnClickExp(GameObject go)
    {
        // Both click handlers open a confirmation dialog chosen by a string key.
        QuestEventMgr.OpenConfiromDialog("chrome.exp.confirmation");
    }

    private void OnClickGold(GameObject go)
    {
        QuestEventMgr.OpenConfiromDialog("chrome.gold.confirmation");
    }
}
