/*
 * Shows a rate-the-app dialog over the current state, and limits how often it appears with a
 * freeze timestamp kept in PlayerPrefs. OpenAppIRaterDlg checks the FTE stage and the stored
 * timestamp, writes a new freeze time, logs the open and pushes this state. OnEnter builds the
 * screen and wires three buttons. Rate and Thanks move the freeze to 30 days after the open time
 * recorded in mOpenTime and log the choice. Later keeps the shorter freeze already written, and
 * each button pops the state.
 */
using System;
using System.Collections.Generic;

using GameState = FC.State.GameState;
using UINode = FC.UI.UINode;
using UIEventListener = FC.UI.UIEventListener;
using UIScreen = FC.UI.UIScreen;
using UnityEngine;
using FC.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class GameStateRate : GameState
{
    public const string StateName = "AppIRater";
    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {

    }

    /// <summary>
    /// Returning false keeps the screen beneath visible, so the dialog appears over it.
    /// </summary>
    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

    protected override void OnEnter(System.Object data)
    {
        UIScreen screen = CreateScreen(id);
        UINode tmpUINode = screen.GetUINode("Rate");
        UIEventListener tmpUIEventListener = UIEventListener.Get(tmpUINode.gameObject);
        tmpUIEventListener.onClick = Rate;

        tmpUINode = screen.GetUINode("Later");
        tmpUIEventListener = UIEventListener.Get(tmpUINode.gameObject);
        tmpUIEventListener.onClick = Later;

        tmpUINode = screen.GetUINode("Thanks");
        tmpUIEventListener = UIEventListener.Get(tmpUINode.gameObject);
        tmpUIEventListener.onClick = Thanks;
        DisableState("menu");

        // Mask layer 18 is shown here and hidden by the matching ShowMask(false, 18) in OnLeave.
        QuestEventMgr.ShowMask(true, 18);
        PushScreen(screen, 18);
    }

    const string AC_RATE_NOW = "ac_rate_now", AC_REMIND_LATERE = "ac_remind_later", AC_THANKS = "ac_thanks";
    const string IRATER_FREEZE_TIME = "irater_freeze_time";
    const int DAY_SECONDS = 24 * 3600;
    /// <summary>
    /// Seconds since 1970 at the last OpenAppIRaterDlg call; Sent bases the 30-day freeze on it.
    /// </summary>
    int mOpenTime;

    public void OpenAppIRaterDlg()
    {
        GameStateFTE fte = GetState("FTE") as GameStateFTE;
        // The dialog is only offered while FTE stage 0 is not complete.
        if (fte.IsStageComplete(0))
        {
            return;
        }

        // The default of 0 means a player with no stored freeze always passes the time check
        // below.
        int rateFreezeTime = PlayerPrefs.GetInt(IRATER_FREEZE_TIME, 0);
        TimeSpan nowTime = DateTime.Now.Subtract(new DateTime(1970, 1, 1));
        mOpenTime = (int)nowTime.TotalSeconds;
        if (nowTime.TotalSeconds >= rateFreezeTime)
        {
            // Freeze is 3 days (259200 s) once lifeTimeSpent is above zero, otherwise 5 days
            // (432000 s), counted from now.
            int time = GlobalInfoUtil.lifeTimeSpent > 0 ? 3 * DAY_SECONDS : 5 * DAY_SECONDS;
            PlayerPrefs.SetInt(IRATER_FREEZE_TIME, mOpenTime + time);
            GameState.SendCommonBILog("appirater_open", null);
            PushState(StateName);
        }
    }

    private void Rate(UnityEngine.GameObject obj)
    {
        PrivetorLab.ADS.KADS.OpenAppRating(false);
        Sent(AC_RATE_NOW);
        PopState();
    }

    private void Later(UnityEngine.GameObject obj)
    {
        PopState();
    }

    private void Thanks(UnityEngine.GameObject obj)
    {
        Sent(AC_THANKS);
        PopState();
    }

    void Sent(string action)
    {
        // For example, opened at T, choosing Rate or Thanks stores T + 2592000, replacing the
        // shorter freeze set on open.
        PlayerPrefs.SetInt(IRATER_FREEZE_TIME, mOpenTime + 30 * DAY_SECONDS);
        Dictionary<string, string> tmpDic = new Dictionary<string, string>();
        tmpDic.Add("selection", action);
        GameState.SendCommonBILog("appirater_select", tmpDic);
    }

    protected override void OnLeave()
    {
        QuestEventMgr.ShowMask(false, 18);
    }

    protected override void OnPaused()
    {
    }
}
