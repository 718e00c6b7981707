/*
 * Shows a reward list as a pushed state that leaves the previous screen visible. OnEnter expects a
 * RewardParam naming a data store id and a path holding a JSON array. It binds the grid to that
 * path, applies the optional title, and pushes a mask and the reward screen on layer 18. OnLeave
 * pops both, and the OK button leaves the state before running the caller's callback.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.UI;
using System;


public class GameStateGetReward : FC.State.GameState
{
    public const string StateName = "getRewardeee";
    public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override void Initialize()
    {
    }

    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Kept so OnOK can still reach the callback once the state has been popped.
    /// </summary>
    private RewardParam m_rewardParam = null;
    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen("getReward");
        UINode okBtn = screen.GetUINode("OKBtn");
        UIEventListener.Get(okBtn.gameObject).onClick = OnOK;
        UINode title = screen.GetUINode("title_id");
        UIGrid rewardGried = screen.GetUINode("awardgrid") as UIGrid;
        UIPanel panel = screen.GetUINode("rewardpanel") as UIPanel;
        RewardParam param = data as RewardParam;
        m_rewardParam = param;
        if (param != null)
        {
            int rewardCount = 0;
            JArray rewardArr = GetDataStore(param.dsID).GetValue(param.dsPath) as JArray;
            if (rewardArr != null)
            {
                rewardCount = rewardArr.Count;
            }
            if (!string.IsNullOrEmpty(param.title))
            {
                title.SetData(param.title);
            }
            CommonItemListDataLink link = CommonItemListDataLink.Link(rewardGried, param.dsID, param.dsPath, true);
            link.ItemClickFunction = new FC.Action<int, DeckItemVO>(OnRewardClick);
            // More than five rewards make the panel draggable with the grid at the origin. Up to
            // five sit still, shifted left 80 per extra reward: one reward is at x 320, three at
            // 160 and five at 0.
            if (rewardCount > 5)
            {
                panel.dragPanel = true;
                panel.click = true;
                panel.clip = true;
                panel.notDragWhenFit = true;
                rewardGried.position = Vector2.zero;
            }
            else {
                panel.dragPanel = false;
                panel.click = false;
                rewardGried.position = new Vector2(320 - (rewardCount - 1) * 80, 0);
            }
        }

        
        // The mask is pushed first so the reward screen sits above it; OnLeave pops layer 18 twice
        // to remove both.
        UIScreen maskScreen = this.CreateScreen("ScreenMask");
        PushScreen(maskScreen, 18);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        PopScreen(18);
        PopScreen(18);
    }

    void OnOK(GameObject obj)
    {
        // The state is popped before the callback, so the callback runs after this screen is gone.
        PopState();
        if (m_rewardParam != null && m_rewardParam.okCallback != null)
        {
            m_rewardParam.okCallback();
        }
    }

    private void OnRewardClick(int index, DeckItemVO vo)
    {
        if (vo != null)
        {
            CardProfileData cardData = new CardProfileData();
            cardData.item = vo;
            Facade.Instance.stateManager.PushState("CardProfile", cardData);
        }
    }

    /// <summary>
    /// dsID and dsPath must name a JSON array; a null or empty title keeps the screen's own title
    /// text.
    /// </summary>
    public class RewardParam {
        public string dsID;
        public string dsPath;
        public string title = null;
        public System.Action okCallback = null;
    }
}
