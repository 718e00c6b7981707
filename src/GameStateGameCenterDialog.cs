using System.Collections.Generic;
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The game-service dialog, opened from the settings while the player is signed in to the game
/// service: it loads the player's achievements and leaderboard ranks, reports them to the service
/// and opens the service's achievements or leaderboards.
/// </summary>
public class GameStateGameCenterDialog : GameState
{
    public const string StateName = "gamecenter_dialog";

    /// <summary>
    /// The player's achievements and leaderboard ranks (from store "playerinfo"); null until the
    /// dialog has loaded them.
    /// </summary>
    public static BasePlayerInfo mGameCenterData;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    protected override void OnEnter(object data)
    {
        LoadGameCenterData();
        ReportGameCenterData();

        UIScreen screen = CreateScreen(StateName);
        UIEventListener.Get(screen.GetUINode("ID_Achievement").gameObject).onClick = OnClickAchievement;
        UIEventListener.Get(screen.GetUINode("ID_Leaderboard").gameObject).onClick = OnClickLeaderboard;
        UIEventListener.Get(screen.GetUINode("ID_Close").gameObject).onClick = OnClickClose;

        UIScreen mask = CreateScreen("ScreenMask");
        mask.click = true;
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    private void LoadGameCenterData()
    {
        DataStore ds = GetDataStore("playerinfo");
        object info = ds != null ? ds.GetValue(string.Empty) : null;
        if (info != null)
        {
            mGameCenterData = JSON.ParseObject<BasePlayerInfo>(info.ToString());
        }
    }

    /// <summary>
    /// Completed achievements unlock on the service and every rank is submitted as a score.
    /// </summary>
    private void ReportGameCenterData()
    {
        if (mGameCenterData == null)
        {
            return;
        }
        if (mGameCenterData.achievments != null)
        {
            foreach (KeyValuePair<string, int> achievment in mGameCenterData.achievments)
            {
                GoogleGameCenter.Instance.UpdateAchievment(achievment.Key, achievment.Value);
            }
        }
        if (mGameCenterData.leaderboard != null)
        {
            foreach (KeyValuePair<string, int> rank in mGameCenterData.leaderboard)
            {
                GoogleGameCenter.Instance.UpdateScore(rank.Value, rank.Key);
            }
        }
    }

    private void OnClickAchievement(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GoogleGameCenter.Instance.ShowAchievement();
    }

    private void OnClickLeaderboard(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GoogleGameCenter.Instance.ShowLeaderboard();
    }

    private void OnClickClose(GameObject obj)
    {
        PopState();
    }
}
