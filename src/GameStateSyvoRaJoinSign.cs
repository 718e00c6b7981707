using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The partner account (Syvo Ra) form that the promotion popup swaps itself for: "join" makes a
/// new partner account, "sign" signs in to one. The player types the mail and password; the
/// server answers "syvoRaJoinSign" with status 1 when the account is linked (and the promotion
/// state in "globalinfo" changes), and the form closes with a note of the outcome.
/// </summary>
public class GameStateSyvoRaJoinSign : GameState
{
    public const string StateName = "SyvoRaJoinSign";

    private string mode = "join";
    private UIInput mailInput;
    private UIInput passwordInput;
    private bool waiting;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    /// <summary>
    /// The entry data chooses the mode: "sign", or "join" for anything else.
    /// </summary>
    protected override void OnEnter(object data)
    {
        mode = (data as string) == "sign" ? "sign" : "join";
        waiting = false;

        UIScreen screen = CreateScreen(StateName);
        screen.GetUINode("ID_Title").SetData(StringUtil.GetString("syvora." + mode + ".title"));
        screen.GetUINode("ID_Button_Label").SetData(StringUtil.GetString("syvora." + mode + ".button"));
        mailInput = screen.GetUINode("ID_Input_Mail").GetComponent<UIInput>();
        passwordInput = screen.GetUINode("ID_Input_Password").GetComponent<UIInput>();
        UIEventListener.Get(screen.GetUINode("ID_Button_OK").gameObject).onClick = OnSubmit;
        UIEventListener.Get(screen.GetUINode("ID_Close").gameObject).onClick = OnClose;

        UIScreen mask = CreateScreen("ScreenMask");
        mask.click = true;
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        mailInput = null;
        passwordInput = null;
        waiting = false;
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "syvoRaJoinSign" || !waiting)
        {
            return false;
        }
        waiting = false;
        bool linked = data != null && data.Type == JTokenType.Object && FC.Util.ParseInt(data["status"], 0) == 1;
        string text = StringUtil.GetString("syvora." + mode + (linked ? ".success" : ".failed"));
        if (linked && isMyInTop())
        {
            PopState();
        }
        PushState("confirmDialoge", new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK));
        return true;
    }

    /// <summary>
    /// Sends the form when the mail looks like one and a password is given; otherwise says what
    /// is wrong.
    /// </summary>
    private void OnSubmit(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        if (waiting)
        {
            return;
        }
        string mail = mailInput.value.Trim();
        string password = passwordInput.value;
        int at = mail.IndexOf('@');
        if (at <= 0 || mail.LastIndexOf('.') < at || string.IsNullOrEmpty(password))
        {
            PushState("confirmDialoge", new ConfirmDialogeData(StringUtil.GetString("syvora.input.invalid"), string.Empty, ConfirmDialogeData.ButtonFlag.OK));
            return;
        }
        Request request = GetRequest("syvoRaJoinSign");
        request.AddData("mode", mode);
        request.AddData("mail", mail);
        request.AddData("password", password);
        waiting = true;
        SendRequest(request);
    }

    private void OnClose(GameObject obj)
    {
        PopState();
    }
}
