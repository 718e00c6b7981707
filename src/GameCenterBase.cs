using System.Collections.Generic;
using UnityEngine;
using PrivetorLab.Core;
using PrivetorLab.Util;

/// <summary>
/// The platform's game center (sign-in, leaderboards, achievements) as the game uses it. The base
/// is the iOS Game Center, which AppleGameCenter uses as it is; GoogleGameCenter overrides it for
/// Google Play Games. This machine has no Game Center: a sign-in ends signed out, and the
/// platform's own screens cannot open. A platform reports sign-in through CallbackOnlineStatus,
/// which tells actionHandler AC_ON_AUTH_OK when the player is signed in.
/// </summary>
public class GameCenterBase : MonoBehaviour
{
    /// <summary>Hears GameCenterConstants.AC_ON_AUTH_OK (data: the account name).</summary>
    public IActionHandler actionHandler;

    private bool online_;
    private string accountName_ = string.Empty;

    /// <summary>Best score last reported per leaderboard.</summary>
    protected Dictionary<string, long> scores = new Dictionary<string, long>();

    /// <summary>Progress (percent) last reported per achievement.</summary>
    protected Dictionary<string, int> achievements = new Dictionary<string, int>();

    /// <summary>The signed-in account, empty while signed out.</summary>
    public string accountName
    {
        get { return accountName_; }
    }

    public virtual bool IsAuthenticated()
    {
        return online_;
    }

    /// <summary>Signs the player in to Game Center (none on this machine: ends signed out).</summary>
    public virtual void Authenticate()
    {
        if (IsAuthenticated())
        {
            return;
        }
        KDebug.Log("Game Center is not available on this device");
        CallbackOnlineStatus(string.Empty, false);
    }

    /// <summary>Opens the game center's own screen.</summary>
    public virtual void ShowGamecenter()
    {
        ShowLeaderboard();
    }

    public virtual void ShowAchievement()
    {
        if (!IsAuthenticated())
        {
            KDebug.Log("ShowAchievement: not signed in to Game Center");
            return;
        }
        KDebug.Log("ShowAchievement: {0} achievements reported", achievements.Count);
    }

    public virtual void ShowLeaderboard()
    {
        if (!IsAuthenticated())
        {
            KDebug.Log("ShowLeaderboard: not signed in to Game Center");
            return;
        }
        KDebug.Log("ShowLeaderboard: {0} leaderboards reported", scores.Count);
    }

    /// <summary>Reports a score to a leaderboard; only a signed-in player's scores count.</summary>
    public virtual void UpdateScore(long score, string categoryID)
    {
        if (!IsAuthenticated() || string.IsNullOrEmpty(categoryID))
        {
            return;
        }
        long best;
        if (!scores.TryGetValue(categoryID, out best) || score > best)
        {
            scores[categoryID] = score;
        }
    }

    /// <summary>Reports an achievement's progress in percent (100 = unlocked).</summary>
    public virtual void UpdateAchievment(string achievmentId, int percent)
    {
        if (!IsAuthenticated() || string.IsNullOrEmpty(achievmentId))
        {
            return;
        }
        int old;
        if (!achievements.TryGetValue(achievmentId, out old) || percent > old)
        {
            achievements[achievmentId] = Mathf.Clamp(percent, 0, 100);
        }
    }

    /// <summary>
    /// The platform says whether the player is signed in and as whom; signing in tells
    /// actionHandler AC_ON_AUTH_OK.
    /// </summary>
    protected void CallbackOnlineStatus(string accountName, bool online)
    {
        online_ = online;
        accountName_ = online && accountName != null ? accountName : string.Empty;
        KDebug.Log("Game center {0}: {1}", online ? "signed in" : "signed out", accountName_);
        if (online && actionHandler != null)
        {
            actionHandler.handleAction(GameCenterConstants.AC_ON_AUTH_OK, accountName_, this);
        }
    }
}
