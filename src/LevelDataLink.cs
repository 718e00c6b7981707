/*
 * Binds one entry of the quest area list to a JSON area object and switches it between three
 * layouts chosen by questType: a normal level with progress and card rewards, a city event with a
 * score coin icon, and a boss level with HP, a recovery countdown and a row of attack charges.
 * Link finds the child nodes, sets the click handler and calls Sync once per binding. For boss
 * levels the stored attack count, cooldown and last attack time are moved forward to the present.
 * Coroutines then refill the charging slot each second while the "questmain" state is on top. A
 * click either starts the boss battle, possibly after an item prompt, or passes the area id to
 * SendEnterLevelMsg.
 */
using UnityEngine;
using System.Collections;
using FC;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LevelDataLink : UIDataLink {
   
    /// <summary>
    /// Receives the area id when a non-boss entry is clicked; LevelListDataLink copies its own
    /// delegate in here, and while it is null non-boss clicks do nothing.
    /// </summary>
    public FC.Action<string> SendEnterLevelMsg;

    public string itemDataPath {
        set { mRewardItemPath = value; }    
    }

    /// <summary>
    /// Reuses the LevelDataLink already on the node or adds one, so a recycled list row keeps a
    /// single component; every child lookup is redone on each call, and index is the position in
    /// the "areas" array that the reward paths are built from.
    /// </summary>
    public static LevelDataLink Link(UINode go, string dsID, string path, int index)
    {
        LevelDataLink dataLink = go.GetComponent<LevelDataLink>();

        if (dataLink == null) {
            dataLink = go.gameObject.AddComponent<LevelDataLink>();
        }

        dataLink.mIndex = index;
        // Apart from mBorderEffect, OnDataChanged uses these fields without null checks, so a
        // missing node or a failed `as` cast ends that update in the catch block, which logs the
        // error.
        dataLink.mGeneric = go.GetUINode("cityitem_normal");
        dataLink.mBoss = go.GetUINode("cityitem_boss");
        dataLink.mBossItemGrid = go.GetUINode("boss_itemroot");
        dataLink.mBossName = go.GetUINode("cityitem_bossname") as UILabel;
        dataLink.mBossSay = go.GetUINode("cityitem_bossdes") as UILabel;
        dataLink.mBossIcon = go.GetUINode("boss_itemicon");
        dataLink.mNormalGrid = go.GetUINode("city_norm_itemroot");
        dataLink.mBossGrid = go.GetUINode("boss_itemroot");
        dataLink.mNoLimitBossDes = go.GetUINode("cityitem_nolimitbossdes") as UILabel;
        dataLink.mBorderEffect = go.GetUINode("qv_lv_effects");
        dataLink.mProgressBar = go.GetUINode("cityitem_progress") as UIProgressBar;
        dataLink.mProgresText = go.GetUINode("cityitem_progresstext") as UILabel;
        dataLink.mCostAPText = go.GetUINode("cityitem_cost") as UILabel;
        dataLink.mAreaName = go.GetUINode("cityitem_areaname") as UILabel;
        dataLink.mNodeSelf = go;
        dataLink.mCityEventRoot = go.GetUINode("city_event_root");
        dataLink.mNormalLevelRoot = go.GetUINode("levlecontent_root");
        dataLink.mCityEventIntrol = go.GetUINode("cityevent_introl") as UILabel;
        dataLink.mCoinTexture = go.GetUINode("cityevent_coin") as UITexture;
        dataLink.mBossTimeGrid = go.GetUINode("boss_time_root");
        dataLink.mBossTimer = go.GetUINode("boss_timer") as UITimer;
        dataLink.mLeftProgressBar = go.GetUINode("boss_lefttprogress") as UIProgressBar;
        dataLink.mLeftTimer = go.GetUINode("boss_lefttimer") as UITimer;
        // Assignment replaces any earlier handler, so relinking a recycled node does not stack
        // click handlers.
        UIEventListener.Get(go.gameObject).onClick = dataLink.OnClickLevel;
        dataLink.dataStoreID = dsID;
        dataLink.dataPath = path;
        // Every field is assigned before Sync, so any update it triggers finds them set.
        dataLink.Sync();
        return dataLink;
    }

    /// <summary>
    /// -1 means no boss battle is known, and Do_BossBattle does nothing while it holds this value;
    /// it is only written when the data has a "limit" object, so otherwise it keeps its last value.
    /// </summary>
    private int mBossBattleId = -1;

    public override void OnDataChanged(object data)
    {
        try {
            JObject obj = data as JObject;

            if (obj == null) {
                return;
            }
            // A missing or empty questType counts as 0 (normal level), "2" selects the city event,
            // and any other number selects the boss layout; a non-numeric string throws and is
            // logged by the catch below.
            int questType = 0;
            if (obj.SelectToken("questType") != null)
            {
                string sType = obj.Value<string>("questType");
                if (sType != null && sType.Length > 0) {
                    questType = int.Parse(sType);
                }            
            }
            
            // For example, id "7" names the node "quest_level_7".
            mNodeSelf.id = "quest_level_" + obj.Value<string>("id");
            UINode baseNode = GetComponent<UINode>();
            if (questType == 0) {
                mBossLevel = false;
                mGeneric.gameObject.SetActive(true);
                mBoss.gameObject.SetActive(false);
                mCityEventRoot.gameObject.SetActive(false);
                mNormalLevelRoot.gameObject.SetActive(true);
                int progress = (int)obj.Value<int>("progress");
                int costAP = (int)obj.Value<int>("costAP");
                mCurrentLevelCost = costAP;
                mId = obj.Value<string>("id");
                // progress is a percentage: 45 gives a bar at 0.45 and the text "45%".
                mProgressBar.SetProgress(progress / 100f);
                mProgresText.text = progress.ToString() + "%";
                mCostAPText.text = "-" + costAP.ToString();
                mAreaName.text = StringUtil.GetString("quest.map.name." + mId, string.Empty);
                // The border effect shows only while the area is below 100 percent.
                if (progress < 100) {
                    if (mBorderEffect != null) {
                        mBorderEffect.gameObject.SetActive(true);
                    }                    
                } else {
                    if (mBorderEffect != null) {
                        mBorderEffect.gameObject.SetActive(false);
                    }                    
                }
                
                UINode ItemNode = baseNode.GetUINode("city_norm_itemroot");

                if (ItemNode != null) {
                    UIGrid ItemGrid = ItemNode as UIGrid;
                    if(ItemGrid != null){
                        // Caps the normal reward row at three items before the list is linked.
                        ItemGrid.limitCount = 3;
                    }
                    // The path is built from mIndex, so index 3 reads "areas[3].card" from the
                    // "areaUpdate" store.
                    CommonItemListDataLink.Link(ItemNode, "areaUpdate", "areas[" + mIndex + "].card", false);
                }
                
            } else if (questType == 2) {
                mBossLevel = false;
                mGeneric.gameObject.SetActive(true);
                mBoss.gameObject.SetActive(false);
                mCityEventRoot.gameObject.SetActive(true);
                mNormalLevelRoot.gameObject.SetActive(false);
                int costAP = obj.Value<int>("costAP");
                mCurrentLevelCost = costAP;
                mId = obj.Value<string>("id");
                mCostAPText.text = "-" + costAP.ToString();
                // A city event needs "extraAreaInfo"; without it eventInfo is null and the update
                // stops in the catch. Here the name and description come from the data rather than
                // the string table, and scoreId picks the coin texture.
                JToken eventInfo = obj.SelectToken("extraAreaInfo");
                mAreaName.text = eventInfo.Value<string>("name");
                mCityEventIntrol.text = eventInfo.Value<string>("des");
                mScoreId = eventInfo.Value<int>("scoreId");
                mCoinTexture.SetOTAData(UIHelper.GetCityEventOTAPath(mScoreId), string.Empty);

                if (mBorderEffect != null) {
                    mBorderEffect.gameObject.SetActive(false);
                }
                
            } else {
                mBossLevel = true;
                mGeneric.gameObject.SetActive(false);
                mBoss.gameObject.SetActive(true);
                // Without "limit", none of the boss stats, timers or charges below are refreshed,
                // and the fields keep their values from earlier data.
                JToken limitObj = obj.SelectToken("limit");
                if (limitObj != null) {                
                    mBossName.text = StringUtil.GetString("boss.name." + limitObj.Value<string>("bossId"));
                    mBossSay.text = StringUtil.GetString("boss.desc." + limitObj.Value<string>("bossId"));
                    if (limitObj != null) {
                        mBossBattleId = limitObj.Value<int>("battleId");
                    } else {
                        mBossBattleId = -1;
                    }
                    mBossId = (int)limitObj.Value<int>("cardId");
                    mMaxBattleCount = (int)limitObj.Value<int>("maxAttackCount");
                    mCurrentBattleCount = (int)limitObj.Value<int>("attackCount");
                    mAttackCD = (int)limitObj.Value<int>("attackCD");
                    mCurrentAttackTime = (int)limitObj.Value<int>("lastAttackTime");
                    // From here on mCurrentAttackTime holds the time elapsed since the last
                    // attack, measured in FC.Time.Now units. UpdateProgress later adds 1 to it per
                    // one-second wait.
                    mCurrentAttackTime = FC.Time.Now - mCurrentAttackTime;
                    int reviveTimes = limitObj.Value<int>("reviveTimes");
                    int leftRecoverTime = limitObj.Value<int>("leftRecoverTime");//boss剩余复活时间
                    int totalRecoverTime = limitObj.Value<int>("totalRecoverTime");//boss转态切换总时间 复活 打伤
                    if (leftRecoverTime>0) //大于0为复活时间需要显示
                    { 
                        mLeftTimer.gameObject.SetActive(true);
                        mLeftTimer.SetTimer((float)leftRecoverTime, UITimer.TimerFormat.MMSS);
                        // When the recovery countdown ends, OnBossLeftTimeEnd fills the HP bar and
                        // hides this timer.
                        mLeftTimer.timeEndEvent = this.OnBossLeftTimeEnd;
                    }else  
                    {
                        mLeftTimer.gameObject.SetActive(false);
                    }

                    //boss血条显示
                    int hp = limitObj.Value<int>("HP");
                    int maxhp = limitObj.Value<int>("maxHP");
                    mLeftProgressBar.gameObject.SetActive(true);                    
                    // This is float division, so a maxHP of 0 produces Infinity or NaN rather than
                    // an exception.
                    mLeftProgressBar.SetProgress((float)hp / (float)maxhp);
                    // The border effect shows only when reviveTimes is 0.
                    if (reviveTimes > 0)
                    {
                        if (mBorderEffect != null)
                        {
                            mBorderEffect.gameObject.SetActive(false);
                        }                        
                    } else 
                    {
                        if (mBorderEffect != null)
                        {
                            mBorderEffect.gameObject.SetActive(true);
                        }                        
                    }

                    // A cooldown of 0 hides the charge row and timer, and OnClickLevel then starts
                    // the battle without checking charges.
                    if (mAttackCD == 0) {
                        mNoLimitBossDes.gameObject.SetActive(false);
                        mBossTimeGrid.gameObject.SetActive(false);
                        mBossTimer.gameObject.SetActive(false);
                    } else {
                        mBossTimeGrid.gameObject.SetActive(true);
                        mBossTimer.gameObject.SetActive(true);
                        // Charges earned since the last attack: with maxAttackCount 5, attackCount
                        // 2, attackCD 600 and 1500 elapsed, 1500/600 gives 2, the count becomes 4,
                        // and the remainder 300 is kept as progress toward the next charge.
                        int nAttCount = 0;
                        if (mAttackCD > 0) {
                            nAttCount = (mCurrentAttackTime / mAttackCD);
                        }

                        // The count is capped at the maximum: 6000 elapsed would earn 10 charges,
                        // and 10 + 2 > 5 sets it to 5.
                        if (nAttCount + mCurrentBattleCount > mMaxBattleCount) {
                            mCurrentBattleCount = mMaxBattleCount;
                        } else {
                            mCurrentBattleCount += nAttCount;
                        }

                        if (mAttackCD > 0) {
                            mCurrentAttackTime = mCurrentAttackTime % mAttackCD;
                        }
                        // The charge row is relinked on every update, and SetData sizes it to
                        // mMaxBattleCount slots.
                        bossItem = BossTimeListLink.Link(mBossTimeGrid, string.Empty, string.Empty);
                        mBossTimeGrid.SetData(mMaxBattleCount);
                        int i = 0;
                        // Earned charges are drawn full, and the remaining slots start empty.
                        for (i = 0; i < mCurrentBattleCount; ++i) {
                            bossItem.SetItemProgress(i, 1.0f);
                        }

                        for (; i < mMaxBattleCount; ++i) {
                            bossItem.SetItemProgress(i, 0);
                            // The flag stops repeated loop passes and later data refreshes from
                            // starting a second ticker while one is already running.
                            if (!mUpdateProgressRun) {
                                Coroutines.Run(UpdateProgress(1.0f));
                            }

                        }

                        if (mCurrentBattleCount < mMaxBattleCount) {
                            // The next slot shows partial progress, 300/600 = 0.5 in the example
                            // above. The countdown starts half a second later, and OnTimeFinsh
                            // resyncs when it ends.
                            bossItem.SetItemProgress(mCurrentBattleCount, (float)mCurrentAttackTime / (float)mAttackCD);
                            Coroutines.Run(DelayTimer(0.5f));

                            mBossTimer.timeEndEvent = OnTimeFinsh;

                        } else {
                            mBossTimer.StopTimer();
                            mBossTimer.text = "10/10";
                        }                        
                        mNoLimitBossDes.gameObject.SetActive(false);
                    }
                }
                // Links the boss reward list and the boss card picture to this area's "reward" and
                // "limit" paths.
                UINode tempNode = baseNode.GetUINode("boss_itemroot");

                if (tempNode != null) {
                    CommonItemListDataLink.Link(tempNode, "areaUpdate", "areas[" + mIndex + "].reward", false);

                }

                tempNode = baseNode.GetUINode("boss_card_image");

                if (tempNode != null) {
                    UIDataLinkPicture.Link(tempNode, "areaUpdate", "areas[" + mIndex + "].limit");
                    UINode[] comps = tempNode.GetComponentsInChildren<UINode>();
                    // Turns off click on every UINode under the card image that had it on.
                    foreach (var item in comps) {
                        if (item.click) {
                            item.click = false;
                        }
                    }
                }
            }
           
        } catch (System.Exception ex) {
            // Failures are logged with the message and stack trace, and the entry keeps whatever
            // was set before the exception.
            FC.Debug.LogError("LevelDataLink ErrorDes is " + ex.Message + " stack " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Runs when the cooldown countdown ends: it clears the ticker flag and calls base.Sync, so the
    /// charges are recomputed from the data store's values.
    /// </summary>
    void OnTimeFinsh()
    {
        mUpdateProgressRun = false;
        FC.Coroutines.Stop(UpdateProgress(1.0f));
        base.Sync();
    }

    /// <summary>
    /// The countdown is set from the fields as they are when the delay ends, so ticks made during
    /// the half second are counted.
    /// </summary>
    IEnumerator DelayTimer(float sec)
    {
        yield return new WaitForSeconds(sec);
        mBossTimer.SetTimer((float)(mAttackCD - mCurrentAttackTime), UITimer.TimerFormat.MMSS);
        yield return 0;
    }

    /// <summary>
    /// The recovery countdown has ended: the HP bar is shown full and the timer is hidden. No
    /// resync happens here.
    /// </summary>
    void OnBossLeftTimeEnd()
    {
        if (mLeftProgressBar != null)
        {
            mLeftProgressBar.SetProgress(1.0f);
        }
        mLeftTimer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Advances the elapsed time by one per wait and redraws the charging slot until the cooldown
    /// is reached. It stops early if "questmain" is no longer the top state or bossItem is null,
    /// then clears the flag so a later update can start a new ticker. It never adds a charge
    /// itself.
    /// </summary>
    IEnumerator UpdateProgress(float sec) {
        mUpdateProgressRun = true;
        while (mCurrentAttackTime < mAttackCD) {
            yield return new WaitForSeconds(sec);
            mCurrentAttackTime++;
            if (Facade.Instance.stateManager.GetTopGameStateID() == "questmain" && bossItem != null) {
                bossItem.SetItemProgress(mCurrentBattleCount, (float)mCurrentAttackTime / (float)mAttackCD);
            } else {
                break;
            }
        }
        mUpdateProgressRun = false;
        yield return 0;
    }

    /// <summary>
    /// Starts the boss battle after waiting sec seconds.
    /// </summary>
    IEnumerator DelayClick(float sec)
    {
        yield return new WaitForSeconds(sec);
        Do_BossBattle();
        yield return 0;
    }

    /// <summary>
    /// Starts the PVE boss battle and sets the static QuestMainState.mSendUpdateAreaMsg flag; with
    /// a battle id of -1 nothing happens.
    /// </summary>
    void Do_BossBattle()
    {
        if (mBossBattleId != -1) {
            GameStateVersus.BattleVersusPVE(mBossBattleId, BattleSceneType.LevelBossScene, "bossBattle");
            QuestMainState.mSendUpdateAreaMsg = true;
        }
    }

    /// <summary>
    /// Boss entries fight directly when there is no cooldown or a charge is left. With no charges,
    /// they open the "UserItemPrompt" state, whose callback starts the battle only when ok is true.
    /// Non-boss entries store their cost in QuestMainState.mCurrentLevelCost before sending the id.
    /// </summary>
    void OnClickLevel(GameObject go) {
        if (mBossLevel == true) {
            if (mAttackCD == 0)
            {
                Do_BossBattle();

            } else if (mCurrentBattleCount > 0) {
                Do_BossBattle();
            } else {
                Facade.Instance.stateManager.PushState("UserItemPrompt", new UseItemConfirmingData(11, string.Empty, 1, true,
                    (bool ok) =>
                {
                    if(ok){
                        Do_BossBattle();
                    }
                }, UseItemConfirmingData.UserItemType.NormalType) {
                    battleId = mBossBattleId
                });
            }
            
        } else {
            if (SendEnterLevelMsg != null) {
                QuestMainState.mCurrentLevelCost = mCurrentLevelCost;
                SendEnterLevelMsg(mId);
            }
        }
    }

    UILabel mProgresText;
    UIProgressBar mProgressBar;
    UILabel mCostAPText;
    UILabel mAreaName;
    string mId;
    UITimer mBossTimer;
    UINode mBossTimeGrid;

    UINode mGeneric;
    UINode mBoss;
    UINode mBossItemGrid;
    UILabel mBossName;
    UILabel mBossSay;
    UILabel mNoLimitBossDes;
    UINode mBossIcon;

    UINode mNormalGrid;
    UINode mBossGrid;

    UINode mBorderEffect;

    UIProgressBar mLeftProgressBar;
    UITimer mLeftTimer;

   
    string mRewardItemPath;
    /// <summary>
    /// Boss charge state: after OnDataChanged mCurrentBattleCount includes the earned charges, and
    /// mCurrentAttackTime is the progress into the current cooldown, which UpdateProgress then
    /// advances.
    /// </summary>
    int mMaxBattleCount;
    int mCurrentBattleCount;
    int mAttackCD;
    int mCurrentAttackTime;
    BossTimeListLink bossItem;

    int mCurrentLevelCost;
    UINode mCityEventRoot;
    UINode mNormalLevelRoot;
    UILabel mCityEventIntrol;
    UITexture mCoinTexture;
    UINode mNodeSelf;

    /// <summary>
    /// Chooses the click path; it is cleared for quest types 0 and 2 and set for every other type.
    /// </summary>
    bool mBossLevel;
    int mBossId;
    /// <summary>
    /// Index of this entry in the "areas" array, set by Link.
    /// </summary>
    public int mIndex;

    int mScoreId;
    /// <summary>
    /// True while an UpdateProgress ticker is running on this component.
    /// </summary>
    bool mUpdateProgressRun = false;
}
