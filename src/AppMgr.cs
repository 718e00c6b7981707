/*
 * Keeps one persistent application controller that wires global handlers at startup, reacts to
 * pause and resume, and turns server events and client errors into dialogs or a full restart. Init
 * finds or creates the component and calls On_Init. On_Init subscribes to the event emitter,
 * installs the request signer and font hook, and asks native code for the advertising id, which
 * later comes back through handleAction. On pause it schedules a local push for when the AP and BP
 * values refill; on resume it offers a restart once the daily boundary has passed. ShowRestartGame
 * sets isWaitToRestart, which silences error reports until RestartGame reloads the first scene and
 * clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using FC.UI;
using FC;
using FC.Net;
using PrivetorLab;
using PrivetorLab.ADS;
using PrivetorLab.Core;
using PrivetorLab.Sys;
using PrivetorLab.Util;

public class AppMgr : MonoBehaviour, IActionHandler {

    private class PUSH_ID {
        public const int TEST = 0;
        public const int ABP = 10;
        public const int BOSS = 11;
        public const int OneDay = 12;
        public const int Login = 13;
    }

    private const string GO_NAME = "AppMgr";
    /// <summary>
    /// Delay between OTA index checks passed to Coroutines.SetTimeout, the same call ReLogin in
    /// SODAImpl feeds with seconds times 1000.
    /// </summary>
    public const int CHECK_TIME = 90000;

    /// <summary>
    /// A computed push delay, in seconds, must be larger than this for CalcLocalPush to schedule
    /// it.
    /// </summary>
    public const int MIN_DELAY = 30;
    /// <summary>
    /// Hour at which the quiet period ends; calcNoDisturbDateTime moves early-morning push times
    /// forward to this hour.
    /// </summary>
    public const int ND_EARLY = 8;
    /// <summary>
    /// willBeDisturbed treats any hour greater than this as quiet, so a push landing at 23:00 or
    /// later counts as disturbing.
    /// </summary>
    public const int ND_LATE = 22;

    private const string APP_LANG = "appLang";

    // Main Data
    public static JObject appData = null;


    private static AppMgr _instance;
    /// <summary>
    /// Reference time for needStart; the field initializer sets it and On_Init resets it on every
    /// Init, including after a restart.
    /// </summary>
    protected DateTime loginDTime = System.DateTime.Now;
    private bool TestOtherPlaying = false;

    /// <summary>
    /// Records OTA paths whose load failed; a path is recorded once and later failures for the same
    /// path return early.
    /// </summary>
    private Dictionary<string, bool> otaBIDic = new Dictionary<string, bool>();
    // ################################################################
    private void Start() {
        // Keeps this component and its subscriptions alive across the Application.LoadLevel(0)
        // call in RestartGame.
        DontDestroyOnLoad(this);
        On_Start();
    }

    private void OnApplicationPause(bool pause) {
        KDebug.Log("AppMgr_OnApplicationPause:{0}", pause);
        // Going to background recalculates local pushes; coming back checks the day boundary and
        // the audio state.
        if (pause) {
            On_Pause();
        }
        else {
            On_Resume();
        }
    }

    private void OnEnable() {
        KDebug.Log("---------- Register Call Back-----------");
        // The threaded variant may call HandleLog off the main thread; ReportCLientError then
        // defers its network work with Coroutines.NextFrame.
        Application.RegisterLogCallbackThreaded(HandleLog);
        // Makes this object the receiver of native actions dispatched to handleAction; OnDisable
        // removes it again.
        KSysMgr.getInstance().setAcitionHandler(this);
    }

    private void OnDisable() {
        KSysMgr.getInstance().setAcitionHandler(null);
    }

    /// <summary>
    /// True from ShowRestartGame until RestartGame finishes; while set, ReportCLientError drops
    /// every report.
    /// </summary>
    public static bool isWaitToRestart {
        get;
        protected set;
    }

    public static void Init() {
        isWaitToRestart = false;
    
        // Reuses an AppMgr already in the scene, so a second Init after a restart does not create
        // a duplicate object.
        _instance = FindObjectOfType<AppMgr>();
        if( _instance == null)
        {
            GameObject gameObject = new GameObject( GO_NAME );
            _instance = gameObject.AddComponent<AppMgr>();
        }

        // Build settings are loaded before On_Init so later calls such as SSBuild.isDebug see
        // them.
        SSBuild.LoadInApp();
        SSBuild.DebugLog();
        _instance.On_Init();
    }

    public static AppMgr Instance
    {
        get { return _instance; }
    }

    public static void ShowRestartGame( string title, string content ) {
        
        // Set before the dialog opens, so errors raised while the player looks at it are not
        // reported.
        isWaitToRestart = true;

        ConfirmDialogeData.ConfirmCallBack cb = RestartGame;
        ConfirmDialogeData data = new ConfirmDialogeData(content, title, 
                            ConfirmDialogeData.ButtonFlag.OK, cb);
        // Locked with only the OK button, so the only exit is the callback that calls RestartGame.
        data.locked = true;

        Facade.Instance.stateManager.GotoState("confirmDialoge", data);
    }

    public static void RestartGame(bool ok) {
        // This component survives the scene load, so its static and instance state is reset by
        // hand before loading; isWaitToRestart is cleared last so errors raised during the
        // teardown stay suppressed.
        inMainTaince = false;
        RENNOTO.CoreOTA.GetInstance("default").Clear();
        _instance.StopOTACheck();
        GameStateChatDialoge.clearChatContentCache();
        lastLocale = string.Empty;
        // Reloads the first scene in the build, which starts the game flow over.
        Application.LoadLevel(0);
        isWaitToRestart = false;
    }
    // ################################################################
    public void handleAction(string type, object data, object sender) {
        switch(type) {
        case "ac_onscreenlock":
            // For this action data carries a bool; only false unmutes, and true leaves the sound
            // state as it is.
            bool mute = (bool)data;
            if (!mute) {
                SoundHelper.Mute(false);
            }


            break;
        case "ac_ongetgaid":
            // Answer to the CallNativeGAID call made at the end of On_Init; gaidGetted lets
            // callers tell the value has arrived.
            GAID = (string)data;
            gaidGetted = true;
            break;
        default:
            break;

        }
    }

    // ################################################################
    // ################################################################
    protected void On_Init() {
        // Label fonts and request signing are routed through this class from here on;
        // EncodeHashtable runs for outgoing requests.
        FC.UI.UILabel.fontPatchAction = UILabelPatchAction;
        WWWEndPoint.encodeAction = EncodeHashtable;
        // OnNetEvent receives server action ids such as restart, maintenance and server errors,
        // including ones that SODAImpl re-emits.
        Facade.Instance.emitter.On<ResponseHead, JToken>("OnNetEvent", OnNetEvent );
        Facade.Instance.emitter.On<ExceptionData>("systemException", HandleExceptionData );
        Facade.Instance.emitter.On<Response>("net_error", onNetError );
        // onConnecting arms a ten-second timeout whenever a connecting state is announced.
        Facade.Instance.emitter.On<bool>("OnConnecting", onConnecting );

        DeviceInfo deviceInfo = KPlatform.getDeviceInfo();

        KDebug.Log ("*****************{0}", FC.JSON.SerializeObject(deviceInfo));

        loginDTime = System.DateTime.Now;
        // Recreated on each Init, so OTA failures recorded before a restart are recorded again
        // afterwards.
        otaBIDic = new Dictionary<string, bool>();
        RENNOTO.CoreOTA.GetInstance("default").loadFaildAction = OTALoadFailed;

        KSysMgr.getInstance().setAcitionHandler(this);

        //=============== OtherLevel
        KSysMgr.getInstance().CallNativeGAID();
    }
    protected void On_Start() {
        // ad
        KADS.InitMAT();
        KADS.InitFacebook();

        // App-open reports go out only on iOS and Android players.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android) {
            PrivetorLab.Adx.ADX.reportAppOpen();
            PrivetorLab.Adx.ADX.SendAdXEvent("Launch", string.Empty, string.Empty);
        }
        KADS.StartNewRelic();
    }
    /// <summary>
    /// Closes any open input and rebuilds the local pushes while the app goes to background.
    /// </summary>
    protected void On_Pause() {
        PrivetorLab.NewInput.KInputMgr.closeInput();
        // Push
        CalcLocalPush();
    }

    protected void On_Resume() {

        // Pending notifications are cleared only on a device; the editor skips the native call.
        if ( !Application.isEditor ) { 
            OtherLevelsSDK.ClearLocalNotificationsPending();
        }

        // A restart is offered at most by dialog; the player confirms and RestartGame reloads.
        if( needStart() ) {
            ShowRestartGame(string.Empty, StringUtil.GetString("game.restart.dayloop"));
        }

        // Game sound is muted while another app plays audio and unmuted otherwise.
        bool otherPlaying = KPlatform.OtherAudioIsPlaying();
        
        KDebug.Log("AppMgr Resume otherPlaying:{0}", otherPlaying);
        SoundHelper.Mute(otherPlaying);
    }

    /// <summary>
    /// Restart is due after a full day, or once the clock is past 4:00 on a new day of the month,
    /// or past 4:00 when login happened before 4:00. Example: login 02:00, resume 05:00 same day
    /// gives true; login 23:00, resume 03:00 next day gives false, and at 04:10 gives true.
    /// </summary>
    protected bool needStart() {
        bool restart = false;
        DateTime dtNow = DateTime.Now;
        restart = (dtNow - loginDTime).Days >= 1 ||
            (dtNow.Hour >= 4 && (dtNow.Day != loginDTime.Day || loginDTime.Hour < 4));
        return restart;
    }
    // ################################################################
    public void EncodeHashtable(Request req) {
        // Sign
        List<string> keys = new List<string>();
        // Signs a request: every key except sig and randKey is sorted, joined as key followed by
        // value, and passed with a new random key to KEncode.Encode; both results are added to the
        // request.
        foreach(KeyValuePair<string, JToken> kv in req.data) {
            keys.Add(kv.Key);
        }
        // Ordinal comparison sorts by character code, so uppercase keys come before lowercase;
        // data {b:"2", a:"1"} builds "a1b2".
        keys.Sort((s1, s2) => {
            return String.CompareOrdinal(s1, s2);
        });

        StringBuilder sb = new StringBuilder();
        foreach (string key in keys) {
            // Skipping these keeps a request signed twice from including its own earlier
            // signature.
            if (key == "sig" || key == "randKey") continue;
            sb.Append(key);
            sb.Append(req.GetData<string>(key));
        }
        // A fresh GUID per request, sent alongside the signature as randKey.
        string randKey = System.Guid.NewGuid().ToString();
        byte[] sigByte = new byte[16];
        // KEncode writes 16 bytes into sigByte, which KByteStream turns into the string sent as
        // sig.
        KEncode.Encode(1, sb.ToString(), randKey, sigByte);
        req.AddData("randKey", randKey);
        req.AddData("sig", PrivetorLab.Net.KByteStream.ConvertByteToString(sigByte));
    }
    // ################################################################

    #region ERROR_AND_EVENT
    // On OTA loadfailed
    protected void OTALoadFailed(string path) {
        // Only the first failure for each path is stored.
        if (otaBIDic.ContainsKey(path)) return;
        otaBIDic[path] = true;
    }

    // ########################## Handle Exception
    public void HandleExceptionData( ExceptionData exData ) {
        HandleException(exData.ex, exData.type, exData.json, exData.restart);
    }

    public void HandleException(Exception ex, string type, string json=null, bool restart=false){
        // Only the stack trace goes to the log; the full exception text goes into the report.
        KDebug.LogError("HandleException {0} ", ex.StackTrace);
        string msg = ex.ToString();
        ReportCLientError(msg, type, json, restart);
    }

    public void ReportCLientError(string msg, string type, string json="", bool restart = false ) {
        // Nothing is reported while a restart is pending, which also stops the restart dialog from
        // reopening itself.
        if (isWaitToRestart) return;
        // The request is built and sent on the next frame, so a call made from the threaded log
        // callback does its network work later in the main loop.
        Coroutines.NextFrame( () => {
            Request req = NetEventsFactory.CreateRequest("clientError");
            req.AddData("msg", msg == null ? string.Empty : msg);
            req.AddData("type", type);
            req.AddData("json", json);
            // With needRetry false, onNetError returns at once, so a failed error report never
            // opens a retry dialog.
            req.needRetry = false;
            req.textCallback = (string result) => {
                KDebug.Log("Client Error Result : {0}", result);
            } ;
            Facade.Instance.apiEndPoint.Service(req);
            // A fatal report also opens the locked restart dialog, which sets isWaitToRestart and
            // blocks later reports.
            if ( restart ) {
                ShowRestartGame(string.Empty, StringUtil.GetString("game.restart.fatal_error"));
            }
        });
    }

    protected void HandleLog(string log, string stackTrace, UnityEngine.LogType type) {
        
        
        switch(type) {
        // Error logs are ignored; only exceptions are reported, with type "100" and a forced
        // restart.
        case LogType.Error:
            break;
        case LogType.Exception:
            ReportCLientError(log + "\n" + stackTrace , "100", string.Empty, true );
            break;
        default:
            break;
        }
    }
    private void onNetError(Response res) {
        // Only requests that ask for retries get the retry dialog; its OK resends the same
        // request.
        if (!res.request.needRetry) return;
        ShowErrorDialog(StringUtil.GetString("common.network.retry"), 
            string.Empty, 
            ()=> {
                // The original response callback travels in userData and is reused for the resend.
                Facade.Instance.apiEndPoint.Service( res.request, res.request.userData as FC.Action<Response> );
            });
    }
    private void OnNetEvent(ResponseHead head, JToken data ) {
        // Branches on the action id; any id not listed here only attaches the advertising id to
        // the endpoint's data.
        switch(head.id) {
        case "restart":
            ShowRestartGame(string.Empty, StringUtil.GetString("game.restart.ConfigChange"));
            break;
		case "forceUpgrade":
            ShowGameUpgrade(StringUtil.GetString("game.restart.ForceUpgrade"), true);
            break;
        case "maintaince":
            // remainTime is read in seconds and drives the maintenance countdown.
            ShowMaintaince(data.Value<int>("remainTime"));
            break;
        case "serverLogicError":
            int code = data.Value<int>("code");
            bool restart = false;
            string[] parms = null;
            restart = data.Value<bool>("restart");
            // Listeners get the raw error data before the dialog is shown.
            Facade.Instance.emitter.Emit<object>("BattleServerError", data);
            // params is optional; when present its strings fill the localized message.
            if ( data.SelectToken("params") != null ) {
                parms = data["params"].ToObject<string[]>();
            }
            // The text key is built from the code, so code 5 reads "error.5"; OK restarts only
            // when the server set restart.
            ShowErrorDialog(StringUtil.GetString("error."+code, parms), 
                string.Empty, 
                ()=> { HandleErrorClick(code, restart); });
            break;
        case "loginTest":
            // Enables local pushes for later pauses; CalcLocalPush returns early unless this value
            // is 1.
            PlayerPrefs.SetInt("LOCAL_PUSH_ENABLE", 1);
            break;
        default:
            Facade.Instance.apiEndPoint.AddData("gaid", PrivetorLab.Sys.KSysMgr.getInstance().GetGAID());
            break;
        }
    }

    private void HandleErrorClick( int code, bool restart ) {
        if (restart) {
            RestartGame(true);
        }
    }
    private void onConnecting(bool connect) {
        // Any new connecting notice replaces the pending timeout; connect true re-arms it for ten
        // seconds.
        if (IsInvoking("DisappearConnect")) CancelInvoke("DisappearConnect");
        if (connect)
            Invoke("DisappearConnect", 10.0f);
    }
    private void DisappearConnect() {
        FC.Debug.LogError("Connecting timeout ..... close it force");
        // Emitting false also reaches onConnecting, which cancels the timer and does not re-arm
        // it.
        Facade.Instance.emitter.Emit<bool>("OnConnecting", false);
    }

    // ################################################################
    public void ShowErrorDialog(string content, string title="", System.Action callBack = null) {
        // Wraps the optional callback so a null callBack is allowed.
        ConfirmDialogeData.ConfirmCallBack cb = (ok) => {
            if( callBack != null ) callBack();
        };
        ConfirmDialogeData data = new ConfirmDialogeData(content, title, 
                            ConfirmDialogeData.ButtonFlag.OK, cb);

        // Uses PushState, unlike the restart, upgrade and maintenance dialogs, which use
        // GotoState.
        Facade.Instance.stateManager.PushState("confirmDialoge", data);
    }
    public void ShowGameUpgrade( string content , bool force, System.Action cancelCallBack = null) {

        ConfirmDialogeData.ConfirmCallBack cb = (ok) => {
            OnGameUpgradeClick(ok, cancelCallBack);
        };

        // A forced upgrade shows only OK; an optional one adds Cancel, and popFlag below marks
        // Cancel as the pop button.
        ConfirmDialogeData data = new ConfirmDialogeData(content, string.Empty, 
            force ? ConfirmDialogeData.ButtonFlag.OK : ConfirmDialogeData.ButtonFlag.OK | ConfirmDialogeData.ButtonFlag.Cancel , 
            cb) ;
        data.popFlag = ConfirmDialogeData.ButtonFlag.Cancel;

        Facade.Instance.stateManager.GotoState("confirmDialoge", data);
    }
    private void OnGameUpgradeClick(bool ok, System.Action cancelCB) {
        if( ok ) {
            // Opens the appUrl from appData; when appData is null the value is the string default,
            // null.
            UnityEngine.Application.OpenURL(this.GetAppData<string>("appUrl"));
        }
        else {
            if (cancelCB != null) cancelCB();
        }
    }
    // ################################################################
    public static bool inMainTaince = false;
    private void ShowMaintaince( int remainTime ) {
        // inMainTaince stays true until RestartGame clears it.
        inMainTaince = true;
        this.remainTime = remainTime;
        this.maintainceEnd = FC.Time.realtimeSinceStartup + this.remainTime;
        // No buttons and no callback, so the dialog stays until the countdown ends and restarts
        // the game.
        mainCD = new ConfirmDialogeData( string.Empty, string.Empty, ConfirmDialogeData.ButtonFlag.None, null, false, 0);
        Facade.Instance.stateManager.GotoState( "confirmDialoge", mainCD, false );
        UpdateMaintainceTime();
    }

    float remainTime = 0.0f;
    float maintainceEnd = 0.0f;
    ConfirmDialogeData mainCD = null;

    private void UpdateMaintainceTime() {
        // Recomputes the remaining time against the real-time clock each tick, so it does not
        // depend on the 0.5 s interval being exact.
        remainTime = maintainceEnd - FC.Time.realtimeSinceStartup;
        if (remainTime <= 0) {
            mainCD = null;
            RestartGame(true);
            
        } else {
            // The remaining seconds are shown as hours, minutes and seconds through KTime.ts2HMS;
            // a 10-second maintenance ticks about 20 times before restarting.
            mainCD.description = StringUtil.GetString("game.maintainance", PrivetorLab.Core.KTime.ts2HMS((long)remainTime));
            Facade.Instance.emitter.Emit<ConfirmDialogeData>("GameStateConfirmDialoge_updateContent", mainCD);

            // Invoke by name re-arms this method every half second until the time runs out.
            Invoke("UpdateMaintainceTime", 0.5f);
        }
    }
    private void Test() {
        ShowMaintaince(10);
    }

    #endregion
    // ################################################################
    private T GetAppData<T>(string key){
        // Returns default(T) while appData is null, otherwise JObject.Value for the key.
        T val;
        val = default(T);
        if(appData!=null)
        {
            val = appData.Value<T>(key);
        }
        return val;
    }

    public string GetAppUrl() {
        return GetAppData<string>("appUrl");
    }

    // ###################################


    // ################################################################
    protected object otaObj = null;
    protected bool otaStop = false;

    public void StartOTACheck() {
        // Once StopOTACheck has run, this instance never schedules again; otaObj being set means a
        // check is already pending, so no second timer starts.
        if (otaStop) return;
        if (otaObj == null) {
            otaObj = Coroutines.SetTimeout(OTACheck, CHECK_TIME);
        }
    }

    protected void OTACheck() {
        // Cleared first so the StartOTACheck call below can schedule the next round.
        otaObj = null;
        if (otaStop) return;
        // Reloads the OTA index file, then schedules the next check, forming a repeating chain.
        RENNOTO.CoreOTA.fileMgr.LoadIndexMd5File();
        this.StartOTACheck();
    }

    public void StopOTACheck() {
        // The flag also stops a check that is already running from rescheduling itself.
        otaStop = true;
        if (otaObj != null) {
            Coroutines.ClearTimeout(otaObj);
        }
    }

    // ################################################################
    // ################################################################
    public bool gaidGetted {
        get;
        protected set;
    }

    public string GAID
    {
        get;
        protected set;
    }
    // ############################Local Push
    
    private void CalcLocalPush(bool resume = false) {
        // Editor runs skip push handling entirely.
        if (Application.isEditor) return;

        // Every earlier local push is cleared first, so at most one fresh push from this pass
        // stays scheduled.
        PrivetorLab.KPush.PushMgr.clearAllLocalPush();

        #region OPEN_CONTROL
        if (PlayerPrefs.GetInt("LOCAL_PUSH_ENABLE", 0) != 1)
        {
            KDebug.Log("=========== PUSH DISABLED");
            return;
        }
        // Also requires the OLAdapter registration before anything is scheduled.
        if (!PrivetorLab.OL.OLAdapter.olRegistered) return;
        
        #endregion
        // Caculate

        int delay;

        string campain = string.Empty;

        if (SSBuild.isDebug)
        {
            campain = "YOUR_DEBUG_PUSH_CAMPAIGN_ID";
        }
        else
        {
            campain = "YOUR_PUSH_CAMPAIGN_ID";
        }

        FC.DS.DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("playerinfo");

        // Runs only when the playerinfo store exists and race is present and non-zero.
        if (ds != null && ds.GetValue("race") != null && ds.GetValue<int>("race") != 0)
        {
            // Seconds until each pool is full: missing points times recovery speed plus the last
            // recovery time minus now. Example: maxAP 100, curAP 90, speed 300, aptime now+120
            // gives 3120.
            int diff = (ds.GetValue<int>("maxAP") - ds.GetValue<int>("curAP")) * ds.GetValue<int>("recoverAPSpeed") + ds.GetValue<int>("aptime") - FC.Time.Now;
            int diff2 = (ds.GetValue<int>("maxBP") - ds.GetValue<int>("curBP")) * ds.GetValue<int>("recoverBPSpeed") + ds.GetValue<int>("bptime") - FC.Time.Now;
            // The later of the two refill times, plus one second.
            delay = Math.Max(diff, diff2) + 1;
            // Only a refill more than MIN_DELAY seconds away and outside the quiet hours gets a
            // push.
            if (delay > MIN_DELAY && !willBeDisturbed(delay))
            {
                delay = calcNoDisturbDateTime(delay);
                KDebug.Log("AppMgr push  ABPFull :{0}", delay);
                OLLocalPush("push.ABPFull", 1, campain, delay);
            }
        }
    }

    protected void OLLocalPush(string stringKey, int badge, string campain, double secondsFromNow) {
        FC.Debug.Log("-------------------- OL Local Push ------------------------");

        // The delay is truncated to whole seconds before it is handed to PushMgr.localPush with
        // the localized text.
        PrivetorLab.KPush.PushMgr.localPush( StringUtil.GetString(stringKey), (int)secondsFromNow, 10);
    }

    // --- 
    protected bool willBeDisturbed(int ds) {
        // True when the moment ds seconds from now falls before 8:00 or after ND_LATE; from 20:00,
        // a delay of four hours lands at 00:00 and gives true.
        bool ret = false;
        System.DateTime day = System.DateTime.Now.AddSeconds(ds);
        if (day.Hour < 8 || day.Hour > AppMgr.ND_LATE) {
            ret = true;
        }
        return ret;
    }
    /// <summary>
    /// Projects d seconds ahead; a target hour from 8 through ND_LATE is left unchanged, and the
    /// result is its distance from now in whole seconds.
    /// </summary>
    protected int calcNoDisturbDateTime(int d) {
        System.DateTime day = System.DateTime.Now.AddSeconds(d);
        int addSec = 0;
        if (day.Hour < 8) {
            // Counts minutes to ND_EARLY o'clock; a target of 05:30 gives 8*60 - 300 - 30 = 150
            // minutes, landing at 08:00.
            addSec = (AppMgr.ND_EARLY * 60) - (60 * day.Hour) - day.Minute;
        }
        else if (day.Hour > AppMgr.ND_LATE) {
            addSec = (10 * 60) - (60 * day.Hour) - day.Minute;
        }
        day = day.AddMinutes(addSec);
        return (int)(day - System.DateTime.Now).TotalSeconds;
    }

    // ################################################################
    // 本地化
    // --------
    public static Dictionary<String, String> languageMapping = new Dictionary<String, String>
    {
        { "en" , "en"}, // English
        { "fr" , "fr"}, // French
        { "it" , "it"}, // Italian
        { "de" , "de"}, // German
        { "es" , "es"}, // Spanish
        { "tr" , "tr"}, // Turkish
        { "ru" , "ru"}, // Russian
        { "pt" , "pt"}, // Portuguese - BR
        { "pt-PT", "pt"},  // Portuguese - PT

        { "tw", "zt"}, // tradional chinese
        { "zh-Hant", "zt"}, // tradional chinese
        { "zh", "zs"}, // Simple chinese

        { "zh-Hans", "zs"} // Simple chinese
    };

    /// <summary>
    /// Last locale set through SetLanguage; RestartGame empties it.
    /// </summary>
    private static string lastLocale = String.Empty;
    public static string GetAppLang() {
        // A stored choice wins; otherwise the system language is mapped and saved, so later calls
        // skip the lookup.
        string lang = PlayerPrefs.GetString(APP_LANG, String.Empty);
        if (String.IsNullOrEmpty(lang)) {
            lang = AppMgr.GetSystemLanuage();
            PlayerPrefs.SetString(APP_LANG, lang);
        }
        return lang;
    }
    
    public static void SetLanguage(string l) {
        lastLocale = l;
        PlayerPrefs.SetString(APP_LANG, l);
    }

    public static string GetSystemLanuage() {
        string lang = KPlatform.getDeviceInfo().systemLanguage;
        // Maps device language codes to the game's codes; "zh-Hant" gives "zt" and an unlisted
        // code such as "ja" falls back to "en".
        if (languageMapping.ContainsKey(lang)) {
            return languageMapping[lang];
        }
        else {
            return languageMapping["en"];
        }
    }
    public static Font UILabelPatchAction(bool checkPlat) {
        string lang = AppMgr.GetAppLang();
        // Returns the font loaded from the Art/Font path; On_Init installs this method as the
        // label font hook.
        return FC.Assets.Load<Font>("Art/Font/DroidSansFallback");
    }
}
