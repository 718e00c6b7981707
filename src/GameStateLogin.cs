using FC.State;
using FC.Net;
using Newtonsoft.Json.Linq;

/// <summary>
/// Logs the account in with the ids kept from the last login (KID). The reply fills the global
/// stores; the ids and the app data it gives are kept, and the player goes on to the tutorial
/// when it was broken off before the faction choice, or else home.
/// </summary>
public class GameStateLogin : GameState
{
    public const string StateName = "login";

    public static string world = "1";
    public static string account = string.Empty;
    public static string naid = string.Empty;
    public static string uid = string.Empty;

    private bool refused;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    protected override void OnEnter(object data)
    {
        refused = false;
        Request request = GetRequest(StateName);
        request.AddData("account", account);
        request.AddData("naid", KID.naid);
        request.AddData("uid", KID.uid);
        request.AddData("token", KID.access_token);
        SendRequest(request);
    }

    /// <summary>A refused login goes back to server select once its error dialog closes.</summary>
    protected override void OnContinued(string prevID)
    {
        if (refused)
        {
            GotoState(GameStateSelectServer.StateName, null, true);
        }
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if (id == "serverLogicError" && isShow)
        {
            refused = true;
        }
        if (id != StateName || !isShow)
        {
            return false;
        }
        naid = data.Value<string>("naid");
        uid = data.Value<string>("uid");
        world = data.Value<string>("world");
        KID.naid = naid;
        KID.uid = uid;
        KID.access_token = data.Value<string>("token");
        AppMgr.appData = data["appData"] as JObject;
        // The reply brought the design data and cards afresh, so what was built from the last
        // ones is dropped.
        GDSUtil.ClearData();
        PartyUtil.ClearData();
        AppMgr.Instance.StartOTACheck();

        GameStateFTE fte = GetState(GameStateFTE.StateName) as GameStateFTE;
        if (!fte.ProcessBrokenFTE())
        {
            GotoState("chrome", null, true);
        }
        return true;
    }
}
