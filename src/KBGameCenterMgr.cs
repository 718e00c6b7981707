using UnityEngine;
using PrivetorLab.Core;
using PrivetorLab.Util;

/// <summary>
/// The game's door to the platform game center: Google Play Games on Android, Game Center
/// elsewhere. It signs the player in when asked and hears when the sign-in succeeds. An
/// automatic sign-in is tried until one fails: the "GPlusAutoFailed" mark is set while an
/// automatic attempt is under way and cleared by a successful sign-in, so a player who declined
/// is not asked again; a sign-in the player asks for is always tried.
/// </summary>
public class KBGameCenterMgr : IActionHandler
{
    /// <summary>PlayerPrefs key: 1 while the last automatic sign-in has not succeeded.</summary>
    public const string AutoFailedKey = "GPlusAutoFailed";

    private static KBGameCenterMgr instance_;

    private GameCenterBase gameCenter_;

    public static KBGameCenterMgr Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new KBGameCenterMgr();
            }
            return instance_;
        }
    }

    /// <summary>The platform's game center (made again if its object was destroyed).</summary>
    public GameCenterBase gameCenter
    {
        get
        {
            if (gameCenter_ == null)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    gameCenter_ = GoogleGameCenter.Instance;
                }
                else
                {
                    gameCenter_ = AppleGameCenter.Instance;
                }
                gameCenter_.actionHandler = this;
            }
            return gameCenter_;
        }
    }

    public bool IsAuthenticated()
    {
        return gameCenter.IsAuthenticated();
    }

    /// <summary>
    /// Signs the player in to the game center unless already signed in. auto is true for the
    /// game's own attempt (skipped once an automatic one failed), false when the player asks.
    /// </summary>
    public void OnLoginSucess(bool auto)
    {
        if (IsAuthenticated())
        {
            return;
        }
        if (auto)
        {
            if (PlayerPrefs.GetInt(AutoFailedKey, 0) != 0)
            {
                return;
            }
            PlayerPrefs.SetInt(AutoFailedKey, 1);
        }
        gameCenter.Authenticate();
    }

    public void handleAction(string type, object data, object sender)
    {
        switch (type)
        {
            case GameCenterConstants.AC_ON_AUTH_OK:
                PlayerPrefs.SetInt(AutoFailedKey, 0);
                KDebug.Log("Game center signed in as {0}", data);
                break;
            default:
                break;
        }
    }
}
