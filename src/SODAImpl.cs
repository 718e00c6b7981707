/*
 * Implements the promotion SDK callbacks as a persistent Unity singleton. DoInit configures and
 * starts the SDK once, outside the editor, using sandbox or production settings. Verified
 * purchases are logged as revenue. A reward goes to the server as a redeem request and is
 * fulfilled only after a redeem response. An expired certificate triggers a renewal request with
 * growing delays; the new certificate logs the player in again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using Newtonsoft.Json.Linq;
using FC.Net;
using PrivetorLab;
using PrivetorLab.Core;
using PrivetorLab.U3D;

using PrivetorLab.KPay;
using PrivetorLab.Util;

public class SODAImpl : Privetor.PrivetorSODA {
    private static bool inited = false;

    private string gameCurrency = string.Empty;

    private static SODAImpl _instance = null;
    public static SODAImpl Instance {
        get {
            // Created on first access; Awake runs during AddComponent, and _instance is set either
            // way.
            if (_instance == null) {
                GameObject go = new GameObject("PrivetorSoda");
                _instance = go.AddComponent<SODAImpl>() as SODAImpl;
            }
            return _instance;
        }
    }

    private void Awake() {
        Debug.Log("Soda Awake");
        if (_instance == null) {
            _instance = this;
        }
        // The object survives scene loads, including the reload done by AppMgr.RestartGame.
        MonoBehaviour.DontDestroyOnLoad(gameObject);
    }
    public void DoInit() {
        // The static inited flag makes repeat calls no-ops for the rest of the process.
        if(!Application.isEditor && !inited) {
            IncreaseLogging();

            inited = true;
            Debug.Log("bDevelop = " + SSBuild.isDebug);
            // Debug builds get the sandbox configuration and release builds the production one.
            if( SSBuild.isDebug ) {
                SODAConfig("lotr", "YOUR_SANDBOX_SODA_KEY", "https://api-sandbox.promo-service.example", false);
            }
            else {
                SODAConfig("lotr", "YOUR_SODA_KEY", "https://api.promo-service.example", false);
            }
            SODAInit();
        }
    }
    public void OnBombClick() {
        SODAStartGUI();
    }

    public void IncreaseLogging() {
        // Uses Android's Java bridge to set the java.util.logging level to FINEST for the
        // org.apache.http.wire and org.apache.http loggers.
        AndroidJavaClass jcls = new AndroidJavaClass("java.util.logging.Level");
        AndroidJavaObject jobj = jcls.CallStatic<AndroidJavaObject>("parse", "FINEST");
        AndroidJavaClass jclslogger = new AndroidJavaClass("java.util.logging.Logger");
        AndroidJavaObject jobjLogger = jclslogger.CallStatic<AndroidJavaObject>("getLogger", "org.apache.http.wire");
        jobjLogger.Call("setLevel", jobj);
        jobjLogger = jclslogger.CallStatic<AndroidJavaObject>("getLogger", "org.apache.http");
        jobjLogger.Call("setLevel", jobj);
    }

    private string _playerId;
    private bool _bombVisual;

    public bool bombVisual {
        get { return _bombVisual; }
    }

    public string playerId {
        get { return _playerId; }
        set { _playerId = value; }
    }

    public void PurchaseVerified(KPayTransaction transaction) {
        // purchaseData is a JSON object of strings; each of the seven keys read below must be
        // present, since a missing key makes the indexer throw KeyNotFoundException.
        Dictionary<string, string> dic = JsonReader.Deserialize<Dictionary<string, string>>(transaction.purchaseData);
        Privetor.PrivetorTransactionData kTrans = new Privetor.PrivetorTransactionData();
        kTrans.PackageName = dic["packageName"];
        kTrans.OrderId = dic["orderId"];
        kTrans.ProductId = dic["productId"];
        kTrans.DeveloperPayload = dic["developerPayload"];
        kTrans.PurchaseTime = dic["purchaseTime"];
        kTrans.PurchaseState = dic["purchaseState"];
        kTrans.PurchaseToken = dic["purchaseToken"];

        KDebug.Log( "KPayTransaction jsonString:{0}", dic.toJson() );

        SODALogRevenue(kTrans);       

    }

    protected override void SODAOnReward(string message) {
        Debug.Log("Privetor SODA Reward Redeemed: " + message);
        
        // The reward message must carry both signature and receipt; both go to the server
        // unchanged.
        Dictionary<string, string> dic = JsonReader.Deserialize<Dictionary<string, string>>(message);
        string signature = dic["signature"];
        string receipt = dic["receipt"];

        Redeem(signature, receipt);

    }
    protected override void SODAOnVisibilityChange(string message) {
        Debug.Log("Privetor SODA Visibility Changed: " + message);
        Dictionary<string, bool> dic = JsonReader.Deserialize<Dictionary<string, bool>>(message);
        // Stores the SDK's visible flag, which bombVisual exposes.
        _bombVisual = dic["visible"];
    }

    protected override void SODAOnCertificateExpired(string message) {
        Debug.Log("Privetor SODA Player Certificate Expired: " + message);
        ReLogin();
    }

    public void Redeem(string signature, string receipt) {
        Request request = NetEventsFactory.CreateRequest("redeem");
        request.AddData( "signature", signature );
        request.AddData( "receipt", receipt );
        request.needRetry = false;
        // Only a redeem response fulfils the reward; any other response id is re-emitted as
        // OnNetEvent, so AppMgr handles restarts, maintenance and server errors.
        request.actionCallBack = (ResponseHead h, JToken data) => {
            switch(h.id) {
            case "redeem":
                try {
                    // The transaction id is read from the receipt JSON; a parse failure or missing
                    // key is reported with type "104" and the reward stays unfulfilled.
                    Dictionary<string, string> dic = FC.JSON.ParseObject<Dictionary<string, string>>(receipt);
                    SODAFulfillReward(dic["transactionId"]);
                } catch (Exception e) {
                    AppMgr.Instance.ReportCLientError( e.ToString(), "104" );
                }
                break;
            default:
                FC.Facade.Instance.emitter.Emit<ResponseHead, JToken>("OnNetEvent", h, data);
                break;
            }
            
        };

        FC.Facade.Instance.apiEndPoint.Service(request);
    }

    protected void ReLogin() {
        float delayTime = 1.0f;
        // Renewals within 60 seconds of the last request raise the step, and a longer gap resets
        // it; the first call leaves it at 0.
        if( lastReLoginTime > 0f ) {
            float dTime = Time.realtimeSinceStartup - lastReLoginTime;
            if( dTime > 60 ) {
                reLoginTime = 0;
            }
            else {
                reLoginTime ++;
            }
        }
        reLoginTime = Mathf.Min( reLoginTime, 6 );
        // Delay is step times 5 plus 0.1 seconds, capped at step 6: 0.1 s, then 5.1 s, and at most
        // 30.1 s.
        delayTime = (reLoginTime) * 5 + 0.1f;
        FC.Coroutines.SetTimeout(ReLoginRequest, (int)(delayTime*1000));
    }

    protected int reLoginTime = 0;

    /// <summary>
    /// Negative until the first renewal request goes out; it is then set when each request is sent,
    /// not when ReLogin is called.
    /// </summary>
    protected float lastReLoginTime = -1;

    protected void ReLoginRequest() {
        lastReLoginTime = Time.realtimeSinceStartup;

        Request request = NetEventsFactory.CreateRequest("renewPlayerCertificate");
        request.needRetry = false;
        request.actionCallBack = (ResponseHead h, JToken data) => {
            switch(h.id) {
            case "renewPlayerCertificate":
                // Logs in again only when the response holds a non-empty certificate, using the
                // stored uid, the app language and the device country code.
                if( data.SelectToken("playerCertificate") != null ) {
                    string playerCertificate = data.Value<string>("playerCertificate");
                    if (!String.IsNullOrEmpty(playerCertificate)) {
                        SODALogin(KID.uid, playerCertificate, AppMgr.GetAppLang(), KPlatform.getDeviceInfo().country_code);    
                    }
                }
                break;
            default:
                FC.Facade.Instance.emitter.Emit<ResponseHead, JToken>("OnNetEvent", h, data);
                break;
            }
        };
        FC.Facade.Instance.apiEndPoint.Service(request);
    }
}
