/*
 * Shows a window where the player types another player's name and sends a guild invite. OnEnter
 * pushes a mask screen and the window on the Window layer, puts grey placeholder text in the name
 * label, and fills the title and send captions from localized strings; OnLeave pops both screens.
 * Send posts an invite request with the typed text and resets the field straight away. An invite
 * reply restores the placeholder again.
 */
using FC;
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC.State;
using FC.UI;
using FC.Net;
/// <summary>
/// 输入"对方玩家名"
/// </summary>
internal class GameStateGuildInvite : GameState
{
    public const string StateName = "GuildInvite";
    private UIInput nameInput;
    private UILabel nameValue;
    /// <summary>
    /// Placeholder text shown in grey in nameValue; both the send click and the invite reply put it
    /// back.
    /// </summary>
    private string defaultStr = string.Empty;
    private UIScreen backMaskScreen;
    public GameStateGuildInvite()
    {
    }

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(StateName);
        nameInput = screen.GetUINode("NameBg").gameObject.GetComponent<UIInput>();
        nameValue = screen.GetUINode("NameValue") as UILabel;
        defaultStr = StringUtil.GetString("guild.main.invite.inputTip");
        nameValue.SetData(defaultStr);
        nameValue.color = Color.grey;
        UINode closeBtn = screen.GetUINode("CloseBtn");
        UIEventListener.Get(closeBtn.gameObject).onClick = onClickCloseBtn;

        UINode sendBtn = screen.GetUINode("SendBtn");
        UIEventListener.Get(sendBtn.gameObject).onClick = onClickSendBtn;
        ShowMask(true);
        fixHardCodeStr(screen, "GuildInviteTitle", "guild.main.invite.title");
        fixHardCodeStr(screen, "SendValue", "guild.main.invite.send");
        PushScreen(screen, ScreenLayers.Window);
    }
    /// <summary>
    /// Looks up a label under root by node path and sets its text to the localized string for
    /// keyStr.
    /// </summary>
    private void fixHardCodeStr(UINode root,string nodePath,string keyStr)
    {
        UILabel label = root.GetUINode(nodePath) as UILabel;
        string str = StringUtil.GetString(keyStr);
        label.SetData(str);
    }
    protected override void OnLeave()
    {
        PopScreen(ScreenLayers.Window);
        ShowMask(false);
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "invite":
                // The reply's payload is not read. It only restores the placeholder, and the event
                // is reported as handled.
                if (nameValue != null)
                {
                    nameValue.SetData(defaultStr);
                    nameValue.color = Color.grey;
                }
                	
                return true;
            default:
                break;
        }
        return false;
    }

    private void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen, ScreenLayers.Window);
        }
        else
        {
            RemoveScreen("ScreenMask", ScreenLayers.Window);
        }
    }

    private void onClickCloseBtn(GameObject obj)
    {
        PopState();
    }

    private void onClickSendBtn(GameObject obj)
    {
        Request req = GetRequest("invite");
        // If there is no request object or no input component, nothing is sent, but the reset
        // below still runs.
        if (req != null && nameInput != null)
        {
            req.AddData("name", nameInput.value);
            SendRequest(req);
        }

        nameValue.SetData(defaultStr);
        nameValue.color = Color.grey;
        // The input is emptied only after its value has been added to the request; a second click
        // with nothing typed sends an empty name.
        nameInput.value = string.Empty;
    }

}
