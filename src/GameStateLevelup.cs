/*
 * Shows the level-up overlay and plays its reward animations one after another. A "levelUP" net
 * event stores the server payload in a JSON data store. Half a second later it queues a level-up
 * command, and an apply-point command if points are left. When the state is entered, it reads that
 * payload, binds up to three reward slots and keeps the talent-point and unlock counts. Each
 * finished tween then starts the next step: reward slots, then talent panel, then unlock panel. A
 * click on the main node pops the state and reports the quest action as finished.
 */
using System.Collections;
using System.Collections.Generic;
using FC.UI;
using FC.State;
using FC.Net;
using FC.DS;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RENNOTO;

public class GameStateLevelup : GameState
{
    public const string StateName = "levelup";


    #region 升级动画表数据定义

    /// <summary>
    /// Data store key for the latest level-up payload; OnNetEvent writes it and OnEnter reads it
    /// whole under the empty key.
    /// </summary>
    private string DataStore_LevelUp = "ds_levelup";//包括天赋点，抽卡点，宝箱id

    #endregion

    #region UI对象
    private UINode mAnim;
    private UINode mUnlock;
    private UINode mTianFu;//天赋奖励
    /// <summary>
    /// Fixed three slots; reward i is bound to mItem[i], and mItemCount decides how many are placed
    /// and animated.
    /// </summary>
    private UINode[] mItem = new UINode[3]; //1 2 3个奖励栏

    private UILabel mTianLabel;
    private UILabel mUnLockLabel;
    #endregion

    #region 升级数据使用变量
    /// <summary>
    /// Filled from "pointsChange" and "maxCardChange" in OnEnter and read by the tween callbacks
    /// that show the talent and unlock panels.
    /// </summary>
    private int mTianFuNum;//天赋点
    private int mUnLockUnm;//解锁卡池点数
    private int mItemCount;//道具奖励个数
    #endregion
    
    public override string id
    {
        get { return StateName; }
    }
    

    public override bool HidePrevious
    {
        get
        {
            // False keeps the previous screen visible, so the level-up appears as an overlay on
            // top of it.
            return false;
        }
    }

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_LevelUp);
    }


    protected override void OnEnter(object data = null)
    {
        // Mask group 18 is the same group used for PushScreen and is released by ShowMask(false,
        // 18) and PopScreen(18) in OnLeave.
        QuestEventMgr.ShowMask(true, 18);
        UIScreen screen = CreateScreen(id);
        // The screen's animation-end event is the only entry into the reward chain; see
        // OnAnimationEnd.
        UIEventListener.Get(screen.gameObject).onAnimationEnd =
           new UIEventListener.StringDelegate(OnAnimationEnd);
        mAnim = screen.GetUINode("lv_anim_light");
        mUnlock = screen.GetUINode("lv_unlock");
        mTianFu = screen.GetUINode("lv_tianfu");
        mItem[0] = screen.GetUINode("showitem1");
        mItem[1] = screen.GetUINode("showitem2");
        mItem[2] = screen.GetUINode("showitem3");
        
        var levelUpData = GetDataStore(DataStore_LevelUp).GetValue(string.Empty) as JToken;

        if (null != levelUpData)
        {
            JArray rewards = levelUpData.SelectToken("rewards") as JArray;
            if (rewards != null)
            {
                mItemCount = rewards.Count;
                for (int i = 0; i < mItemCount; i++)
                {
                    // Binds each slot to an indexed path in the payload, e.g. i = 1 links mItem[1]
                    // to "rewards[1]".
                    CommonItemDataLink.Link(mItem[i], DataStore_LevelUp, "rewards[" + i.ToString() + "]");
                }                
            }


            mTianFuNum = levelUpData.Value<int>("pointsChange");
            mUnLockUnm = levelUpData.Value<int>("maxCardChange");
        }
        else
        {
            FC.Debug.LogError("GameStateLevelup Level Data is NULL !!!!");
        }

        
        UINode lvNode = screen.GetUINode("lv_tianfu_text");        
        mTianLabel = lvNode as UILabel;
     
        lvNode = screen.GetUINode("lv_unlock_num");
        mUnLockLabel = lvNode as UILabel;

        lvNode = screen.GetUINode("lv_level_text");
        UIGeneralNodeLink.Link(lvNode, "playerinfo", "level");

        lvNode = screen.GetUINode("lv_main");
        UIEventListener.Get(lvNode.gameObject).onClick = OnClickBK;

        //播放音效
        SoundHelper.PlaySFX("SFX/LevelUp");

        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {     
        QuestEventMgr.ShowMask(false, 18);
        PopScreen(18);


    }

    protected override void OnPaused()
    {
      
    }

    protected override void OnContinued(string prevID)
    {
     
    }

    public override bool OnNetEvent(string id,JToken data)
    {
        switch (id)
        {
            case "levelUP":
                // At level 2 outside offline FTE the event is consumed (returns true) without
                // storing or queuing anything, so no level-up screen follows.
                if(PlayerInfoUtil.level == 2 && !GameStateFTE.IsOfflineFte)
                {
                    //新手客户端原因导致服务器returnCards跟Choices一样，直接点击不戳之后询问选卡导致数据对不上,所以暂时屏蔽这句。
                    return true;
                }
               
                GetDataStore(DataStore_LevelUp).SetValue(string.Empty, data);

                // The payload is stored first so that OnEnter finds it when the queued command
                // later opens this state.
                FC.Coroutines.Run(WaitPush(0.5f, data));

                return false;
        }

        return false;
    }

    IEnumerator WaitPush(float sec,JToken data)
    {
        yield return new WaitForSeconds(sec);
        
        QuestEventMgr.Instance.PushLevelUpCommand(data); 
        // An apply-point command is queued after the level-up command only while unspent points
        // remain.
        if (PlayerInfoUtil.points > 0) 
            QuestEventMgr.Instance.PushApplyPointCommand(null);

        yield return 0;
    }
    void OnClickBK(GameObject go)
    {
        PopState();
        // Popping comes first, then the quest queue is told the action finished so it can run its
        // next command.
        QuestEventMgr.Instance.ActionFinished();

        // Levels 5 and 10 each send one FTE message that unlocks the second or third squad.
        if (PlayerInfoUtil.level == 5)
        {
            SendEvent("FTE_Event_Msg", "UnlockSecondSquad");
        }
        if (PlayerInfoUtil.level == 10)
        {
            SendEvent("FTE_Event_Msg", "UnlockThirdSquad");
        }
    }

    /// <summary>
    /// 动画结束调用函数
    /// </summary>
    void OnAnimationEnd(string who)
    {
        if (who == "levelup1")
        {
            //升级特效结束

            //播放奖励道具动画
            PlayItemAnimation();
        }
    }

    #region 道具动画

    void PlayItemAnimation()
    {
        // Each case activates slot 0 and hooks its scale tween. Later slots are activated from
        // finish callbacks, so 2 items run Item1Finish then Item3Finish, and 3 items run
        // Item1Finish, Item2Finish, Item3Finish. A slot without UITweenScale stops the chain
        // there.
        switch (mItemCount)
        {
            case 1:
                mItem[0].gameObject.SetActive(true);
                // A single reward sits at x 493, the same x as the middle of the three-slot
                // layout.
                mItem[0].position = new Vector2(493, 270);
                UITweenScale tscale = mItem[0].GetComponent<UITweenScale>();
                if (tscale != null)
                {
                    tscale.finishedFunction = Item3Finish;
                }
                break;
            case 2:
                mItem[0].gameObject.SetActive(true);
                tscale = mItem[0].GetComponent<UITweenScale>();
                if (tscale != null)
                {
                    tscale.finishedFunction = Item1Finish;
                }
                mItem[0].position = new Vector2(415, 270);
                mItem[1].position = new Vector2(580, 270);
                break;
            case 3:
                mItem[0].gameObject.SetActive(true);
                tscale = mItem[0].GetComponent<UITweenScale>();
                if (tscale != null)
                {
                    tscale.finishedFunction = Item1Finish;
                }
                mItem[0].position = new Vector2(314, 270);
                mItem[1].position = new Vector2(493, 270);
                mItem[2].position = new Vector2(668, 270);
                break;
        }
    }
    void Item1Finish()
    {
        mItem[1].gameObject.SetActive(true);
        UITweenScale tscale = mItem[1].GetComponent<UITweenScale>();
        if (tscale != null)
        {
            // With three rewards, the second slot hands over to the third; with two, it goes
            // straight to the talent panel.
            if (mItemCount == 3)
            {
                tscale.finishedFunction = Item2Finish;
            }
            else
            {
                tscale.finishedFunction = Item3Finish;
            }
        }
    }

    void Item2Finish()
    {
        mItem[2].gameObject.SetActive(true);
        UITweenScale tscale = mItem[2].GetComponent<UITweenScale>();
        if (tscale != null)
        {
            tscale.finishedFunction = Item3Finish;
        }

    }
    void Item3Finish()
    {
        // The talent panel always shows, even when mTianFuNum is 0, and its position tween
        // continues to the unlock step.
        mTianFu.gameObject.SetActive(true);
        //学分动画
        mTianLabel.text = mTianFuNum.ToString();
        UITweenPosition tscale = mTianFu.GetComponent<UITweenPosition>();
        if (tscale != null)
        {
          tscale.finishedFunction = OnTianFuAniFinish;
        }

    }


    void OnTianFuAniFinish()
    {   
        // The unlock panel and its tween run only when the card-pool unlock count is positive;
        // otherwise the chain ends at once.
        if (mUnLockUnm > 0)//解锁动画
        {
            mUnlock.gameObject.SetActive(true);
            //解锁解锁卡动画
            mUnLockLabel.text = mUnLockUnm.ToString();
            UITweenPosition tscale = mUnlock.GetComponent<UITweenPosition>();
            if (tscale != null)
            {
                tscale.finishedFunction = OnUnLockAniFinish;
            }
        }
        else
        {
            OnUnLockAniFinish();
        }
    }

    void OnUnLockAniFinish()
    {
        if (mUnLockUnm > 0)
        {
            mUnlock.gameObject.SetActive(true);
        }
    }

    #endregion
  
}
