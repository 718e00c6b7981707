/*
 * Adapts the Google game services reached through KGoogleService to the GameCenterBase interface.
 * The constructor registers the component as the service's action handler, so sign-in state, login
 * results, quest and toast events all arrive through handleAction. Authenticate starts a sign-in
 * and marks it pending. Update then polls IsAuthenticated each frame and, once that pending
 * sign-in succeeds, reports the account name through ProcessAuthentication. A failure seen in
 * handleAction while the sign-in is pending ends it and raises ConnectFailed instead. Leaderboard,
 * achievement and score calls are forwarded to the service with logging.
 */
using UnityEngine;
using System;
using PrivetorLab.Core;
using PrivetorLab.Social;
using PrivetorLab.Util;

public class GoogleGameCenter : GameCenterBase, IActionHandler
{
	private static GoogleGameCenter instance;

	/// <summary>
	/// True from Authenticate until Update reports the sign-in or handleAction sees it fail; while
	/// true, Authenticate will not start another request.
	/// </summary>
	private bool bStarted = false;

	/// <summary>
	/// Set once a successful sign-in has been reported; Update clears it whenever the service says
	/// the user is not signed in.
	/// </summary>
	private bool bProcessedAuth = false;

	private bool bLoadInfoOK = false;

	/// <summary>
	/// Raised when a pending sign-in fails or disconnects; cleared by state 3 or a successful login
	/// result; read through ConnectFailed.
	/// </summary>
	private bool bConnectError = false;

	public GoogleGameCenter ()
	{
		// Runs when Instance adds the component, so every service event is routed to handleAction
		// from creation on.
		KGoogleService.getInstance().setAcitionHandler(this);
	}
	
	public static GoogleGameCenter Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new GameObject("GoogleGameCenter").AddComponent<GoogleGameCenter>();
				// Keeps the object across scene loads so the registered handler and the sign-in
				// flags survive.
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}

	/// <summary>
	/// Dispatches on the event type and casts data without checks: an int for state and quest type,
	/// a bool for login results, a string for rewards and toasts; a mismatched or null payload
	/// throws.
	/// </summary>
	public void handleAction (string type, object data, object sender)
	{
		switch(type) {
		case "ac_state_changed": {
			int code=(int)data;
				// State 3 clears any error and leaves the pending flag for Update to report; state 1
				// counts as a failure only while a sign-in started here is pending.
				if(code == 3) {
					KDebug.Log("GoogleService.AC_STATE_CHANGED connect success!");
					bConnectError = false;
				} else if(code == 1 && bStarted) {
					KDebug.Log ("Google service disconnected!");
					bStarted = false;
					bConnectError = true;
				}
			break;}
		case "ac_login_result":{
			// A failed result counts only while a sign-in started by Authenticate is pending;
			// success also resets the saved GPlusAutoFailed preference to 0.
			bool success=(bool)data;
				if(success) {
					KDebug.Log("GoogleService.AC_STATE_CHANGED connect success!");
					bConnectError = false;
					PlayerPrefs.SetInt ("GPlusAutoFailed", 0);
				} else if(bStarted) {
					KDebug.Log ("Google service disconnected!");
					bStarted = false;
					bConnectError = true;
				}
			break;}
		case "ac_quest_request_reward":
			string strValue = (string)data;
			// Null or empty quest ids are ignored.
			if (!string.IsNullOrEmpty(strValue))
			{
				RequestQuestReward(strValue);
			}
			break;
		
		case "ac_quary_available_quest":
			int questType = (int)data;
			KDebug.Log("ApplicationFacade.QUARY_AVAILABLE_GOOGLE_QUEST: " + questType);
			break;
		
		case "ac_toast":
			string toast = (string)data;
			KDebug.Log ("ApplicationFacade.AC_TOAST: " + toast);
			ShowToast(toast);
			break;

		default:
			break;
		}
	}

	public void ShowToast(string msg)
	{
		// Only logs which screen would show the toast, chosen by whether a GameObject named
		// LoadingScene is currently found.
		GameObject loadingScene = GameObject.Find ("LoadingScene");
		if(loadingScene != null) {
			KDebug.Log ("LoadingScene._instance.ShowGoogleQuestToast");
		} else {
			KDebug.Log ("MainContainer._instance.ShowGoogleQuestToast");
		}
	}

	public void RequestQuestReward(string questId)
	{
	}

	/// <summary>
	/// Skips the checks in Authenticate and does not set bStarted, so Update never reports this
	/// sign-in and a failure does not raise ConnectFailed.
	/// </summary>
	public void ManualAuthenticate ()
	{
		KGoogleService.getInstance().AuthehticatLocalUser();
		KDebug.Log ("ManualAuthenticate!");
	}
	
	public void StartGPGS ()
	{
		KGoogleService.getInstance ().LookUpQuest ();
	}

	public void QuaryAvailableQuests() {
		KGoogleService.getInstance ().QuaryAvailableQuests ();
	}

	public bool LoadInfoOK
	{
		set
		{
			bLoadInfoOK = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
		bProcessedAuth = false;
		bLoadInfoOK = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// No polling happens in the editor, so no authentication is reported there.
		if (Application.isEditor) 
		{
			return;
		}
		
		// Reports authentication once per pending sign-in, which it ends; losing authentication
		// re-arms it for the next one.
		if (bStarted && IsAuthenticated () && !bProcessedAuth)
		{
			bProcessedAuth = true;
			bStarted = false;
			ProcessAuthentication (true);
			KDebug.Log ("ProcessAuthentication!");
		} else if(!IsAuthenticated()) {
			bProcessedAuth = false;
		}
	}

	public bool ConnectFailed
	{
		get
		{
			return bConnectError;
		}
	}

	public bool HasStarted 
	{
		get
		{
			return bStarted;
		}
	}

	/// <summary>
	/// Asks the service on every call; Update may call it twice in one frame.
	/// </summary>
	public override bool IsAuthenticated ()
	{
		return KGoogleService.getInstance().IsSignInGameServices();
	}

	public override void Authenticate ()
	{
		if (!IsAuthenticated() && !bStarted) {
			KGoogleService.getInstance().AuthehticatLocalUser();
			KDebug.Log ("Authenticate!");
			bStarted = true;
		}
	}

	public override void ShowGamecenter ()
	{
		ShowLeaderboard ();
	}

	public override void ShowAchievement ()
	{
		KGoogleService.getInstance().ShowAchievements();
		KDebug.Log ("ShowAchievement()...");
	}
	
	public override void ShowLeaderboard ()
	{
		KGoogleService.getInstance().ShowLeaderboard();
		KDebug.Log ("ShowLeaderboard()...");
	}

	/// <summary>
	/// The service takes the category first and the score second.
	/// </summary>
	public override void UpdateScore (long score, string categoryID)
	{
		KDebug.Log("score="+score+" categoryID="+categoryID +"\n");
		KGoogleService.getInstance().SubmitScore(categoryID, score);
	}

	/// <summary>
	/// Any nonzero percent, even 50, unlocks the achievement outright; 0 sends nothing, and service
	/// exceptions are logged and swallowed.
	/// </summary>
	public override void UpdateAchievment (string achievmentId, int percent)
	{
		KDebug.Log("achievmentId="+achievmentId+" percent="+percent+"\n");
		try {
			if(percent != 0) {
				KGoogleService.getInstance ().UnlockAchievement (achievmentId);
			}
		} catch (Exception e) {
			KDebug.Log ("type:" + e.ToString() + e.Message);
		}
	}

	public string GetAccountName ()
	{
		return KGoogleService.getInstance().GetGoogleAccountName();
	}

	/// <summary>
	/// The only caller, Update, passes true; the false branch would report an empty account name as
	/// offline.
	/// </summary>
	void ProcessAuthentication(bool success)
	{
		if (success)
		{
			KDebug.Log ("Authenticated");
			CallbackOnlineStatus (KGoogleService.getInstance ().GetGoogleAccountName (), true);
		} 
		else 
		{
			KDebug.Log ("Failed to authenticate");
			CallbackOnlineStatus(string.Empty, false);
		}
	}

	///Processes the score reported.
	void ProcessReportScore(bool success)
	{
	}
	
	///Processes the achievment reported.
	void ProcessReportAchievment(bool success)
	{
	}
}
