using UnityEngine;
using FC.State;
using FC.UI;

/// <summary>
/// Server select, entered once the content bundles are mounted. It finishes the loading bar,
/// shows the world the account plays on and the account, and logs in when the player starts.
/// </summary>
public class GameStateSelectServer : GameState
{
    public const string StateName = "selectserver";

    /// <summary>
    /// String test mode: found strings get a "$" prefix and missing keys an "@" prefix.
    /// </summary>
    public static bool stringTest = false;

    private UIInput accountInput;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    protected override void OnEnter(object data)
    {
        GameStateLoading.progress = 1f;

        UIScreen screen = CreateScreen(StateName);
        UINode server = screen.GetUINode("ID_Server");
        server.SetData(StringUtil.GetString("world.name." + GameStateLogin.world));

        accountInput = screen.GetUINode("ID_Account").GetComponent<UIInput>();
        accountInput.value = KID.naid;

        UIEventListener.Get(screen.GetUINode("StartBtn").gameObject).onClick = OnStart;
        PushScreen(screen, 10);
    }

    protected override void OnLeave()
    {
        accountInput = null;
    }

    private void OnStart(GameObject go)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GameStateLogin.account = accountInput.value.Trim();
        GotoState(GameStateLogin.StateName, null, true);
    }
}
