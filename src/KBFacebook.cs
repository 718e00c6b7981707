/*
 * FacebookConstants names the action types, and KBFacebook bridges the FacebookSNS plugin to an
 * IActionHandler. Awake touches the plugin instance and Start initialises it. OnEnable and
 * OnDisable add and remove handlers on the static FacebookSNSAgent events. Login success, login
 * failure and arriving user info are forwarded to actionHandler under the matching constant.
 * Failed profile fetches and story post results are only logged, and only when _debug is set.
 * Share opens a feed dialog story that links to the app URL from AppMgr.
 */
using UnityEngine;
using PrivetorLab.Core;

public class FacebookConstants
{
	public const string AC_LOGIN_WITH_FACEBOOK = "ac_login_with_facebook";
	public const string AC_ON_FACEBOOK_LOGIN_OK = "ac_on_facebook_login_ok";
	public const string AC_ON_FACEBOOK_LOGIN_FAIL = "ac_on_facebook_login_fail";
}

public class KBFacebook : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before any login result or user info arrives; those callbacks call it
	/// without a null check.
	/// </summary>
	public IActionHandler actionHandler;
	
    //Singleton Accessor
    private static KBFacebook instance;

    //Debug boolean
    public bool _debug = true;

    /// <summary>
    /// Creates the listener in the current scene; unlike GoogleGameCenter it is not marked
    /// DontDestroyOnLoad.
    /// </summary>
    public static KBFacebook Instance
    {
        get
        {
            if (instance == null)
            {
                 instance = new GameObject("FacebookSNSListener").AddComponent<KBFacebook>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Obtains the plugin instance before Start calls Init on it.
    /// </summary>
    private void Awake()
    {
        FacebookSNS.Instance();
    }

    /// <summary>
    /// The matching removals in OnDisable stop a disabled listener from receiving callbacks and
    /// keep handlers from doubling across re-enables.
    /// </summary>
    private void OnEnable()
    {
        FacebookSNSAgent.OnUserLoggedIn += OnUserLoggedIn;
        FacebookSNSAgent.OnUserFailedToLogIn += OnUserFailedToLogIn;
        FacebookSNSAgent.OnUserInfoArrived += OnUserInfoArrived;
        FacebookSNSAgent.OnFailedToGetUserInfo += OnFailedToGetUserInfo;
        FacebookSNSAgent.OnStoryPostedWithFeedDialog += OnStoryPostedWithFeedDialog;
        FacebookSNSAgent.OnFailedToPostStoryWithFeedDialog += OnFailedToPostStoryWithFeedDialog;
    }

    private void OnDisable()
    {
        FacebookSNSAgent.OnUserLoggedIn -= OnUserLoggedIn;
        FacebookSNSAgent.OnUserFailedToLogIn -= OnUserFailedToLogIn;
        FacebookSNSAgent.OnUserInfoArrived -= OnUserInfoArrived;
        FacebookSNSAgent.OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
        FacebookSNSAgent.OnStoryPostedWithFeedDialog -= OnStoryPostedWithFeedDialog;
        FacebookSNSAgent.OnFailedToPostStoryWithFeedDialog -= OnFailedToPostStoryWithFeedDialog;
    }


    private void Start()
    {
		FacebookSNS.Instance().Init("YOUR_FACEBOOK_APP_ID", "YOUR_FACEBOOK_APP_SECRET",
            false, // _channelUrl (should provide)
            false, // _oAuth (should provide)
            true, // _status
            true, // _cookie
            true, // _xfbml
            false, // _frictionlessRequests
            false, // _hideUnityDelegates
            false, // _displayProgressHud
            false, // _logging
            string.Empty, // _defaultProgressHudMessage (use system default)
            string.Empty); // _locale (use system default)

        FC.Debug.Log("FacebookSNS Init\n");
    }

    /// <summary>
    /// The outcome arrives later through OnUserLoggedIn or OnUserFailedToLogIn.
    /// </summary>
    public void login()
    {
        FC.Debug.Log("login with facebook\n");
        FacebookSNS.Instance().Login();
    }

    private void OnUserLoggedIn()
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnUserLoggedIn() Fired.");
        }

        // Sent with null data; the profile comes separately through OnUserInfoArrived.
        actionHandler.handleAction(FacebookConstants.AC_ON_FACEBOOK_LOGIN_OK, null, this);
    }

    private void OnUserFailedToLogIn(string err)
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnUserFailedToLogIn() Fired. Error: " + err);
        }
        
        // The error text is only logged, not passed to the handler.
        actionHandler.handleAction(FacebookConstants.AC_ON_FACEBOOK_LOGIN_FAIL, null, this);
    }

    private void OnUserInfoArrived(FacebookUserInfo userInfo)
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnUserInfoArrived Fired. " + "id -> " + userInfo.id + ", userName -> " + userInfo.userName + ", firstName -> " + userInfo.firstName + ", middleName -> " + userInfo.middleName + ", lastName -> " + userInfo.lastName + ", name -> " + userInfo.name + ", gender -> " + userInfo.gender + ", email -> " + userInfo.email + ", locale -> " + userInfo.locale + ", birthday -> " + userInfo.birthday + ", link -> " + userInfo.link + ", country -> " + userInfo.country + ", state -> " + userInfo.state + ", city -> " + userInfo.city);
        }

		// Passes the whole profile object as data, so the handler receives the id and name fields
		// logged above.
		actionHandler.handleAction(FacebookConstants.AC_LOGIN_WITH_FACEBOOK, userInfo, this);

    }

    /// <summary>
    /// Sends nothing to the handler, so after a failed profile fetch the handler has seen only
    /// AC_ON_FACEBOOK_LOGIN_OK.
    /// </summary>
    private void OnFailedToGetUserInfo(string err)
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnFailedToGetUserInfo() Fired. Error: " + err);
        }
    }
	
	public void Share(string name, string caption, string description, string pictureURL)
	{
		// The story always links to the app URL, whatever is shared; the first and last dialog
		// arguments are passed as null.
		string linkURL = AppMgr.Instance.GetAppUrl ();
		FC.Debug.Log("Share, name: "+name+", caption: "+caption+", description: "+description+", pictureURL: "+pictureURL+", link:"+linkURL);
		FacebookSNS.Instance().PostStoryWithFeedDialog(null, name, caption, description, linkURL,
                pictureURL, null);
	}
	
    /// <summary>
    /// The story id is only logged when _debug is set.
    /// </summary>
    private void OnStoryPostedWithFeedDialog(string storyId)
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnStoryPostedWithFeedDialog() Fired. storyId: " + storyId);
        }
    }

    /// <summary>
    /// Failures are only logged; callers of Share get no result back.
    /// </summary>
    private void OnFailedToPostStoryWithFeedDialog(string err)
    {
        if (_debug)
        {
            FC.Debug.Log(this.GetType().ToString() + " - OnFailedToPostStoryWithFeedDialog() Fired. Error: " + err);
        }
    }
}
