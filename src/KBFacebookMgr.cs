using PrivetorLab.Core;
using PrivetorLab.Util;

/// <summary>
/// The game's door to Facebook sign-in: it starts the login on KBFacebook and hears its result,
/// keeping whether the player is signed in and the user record that arrives after it.
/// </summary>
public class KBFacebookMgr : IActionHandler
{
    private static KBFacebookMgr instance_;

    private bool loggedIn_;
    private FacebookUserInfo userInfo_;

    public static KBFacebookMgr Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new KBFacebookMgr();
            }
            return instance_;
        }
    }

    public bool isLoggedIn
    {
        get { return loggedIn_; }
    }

    /// <summary>The signed-in user's record, null until it arrives.</summary>
    public FacebookUserInfo userInfo
    {
        get { return userInfo_; }
    }

    /// <summary>Makes KBFacebook report to this manager (before any login event).</summary>
    public void Hook()
    {
        KBFacebook.Instance.actionHandler = this;
    }

    /// <summary>Starts the Facebook login; the result comes back through handleAction.</summary>
    public void LoginFacebook()
    {
        Hook();
        KBFacebook.Instance.login();
    }

    public void handleAction(string type, object data, object sender)
    {
        switch (type)
        {
            case FacebookConstants.AC_ON_FACEBOOK_LOGIN_OK:
                loggedIn_ = true;
                break;
            case FacebookConstants.AC_ON_FACEBOOK_LOGIN_FAIL:
                loggedIn_ = false;
                userInfo_ = null;
                KDebug.Log("Facebook login failed");
                break;
            case FacebookConstants.AC_LOGIN_WITH_FACEBOOK:
                userInfo_ = data as FacebookUserInfo;
                loggedIn_ = userInfo_ != null;
                if (userInfo_ != null)
                {
                    KDebug.Log("Facebook user {0} ({1})", userInfo_.name, userInfo_.id);
                }
                break;
            default:
                break;
        }
    }
}
