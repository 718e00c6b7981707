using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writing a mail, over the screen it was opened from. Entered with a MailItemVO: the player's
/// profile and the guild member list fill in the receiver (sendToName, and sendToUid when known)
/// and ask for no subject (nullSubject), so the subject field is hidden and the mail goes without
/// one. Sending asks the server ("sendMail"); its "sendMail" reply with status 1 closes the form.
/// </summary>
public class GameStateNewMessage : GameState
{
    public const string StateName = "newMessage";

    private MailItemVO mailData;
    private UIInput toInput;
    private UIInput subjectInput;
    private UIInput bodyInput;
    private bool sending;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    protected override void OnEnter(object data)
    {
        mailData = data as MailItemVO ?? new MailItemVO();
        sending = false;

        UIScreen screen = CreateScreen(StateName);
        toInput = screen.GetUINode("ToInput").GetComponent<UIInput>();
        toInput.value = mailData.sendToName ?? string.Empty;
        subjectInput = screen.GetUINode("SubjectInput").GetComponent<UIInput>();
        subjectInput.value = string.Empty;
        screen.GetUINode("SubjectPanel").gameObject.SetActive(!mailData.nullSubject);
        bodyInput = screen.GetUINode("BodyInput").GetComponent<UIInput>();
        bodyInput.value = string.Empty;
        UIEventListener.Get(screen.GetUINode("SendBtn").gameObject).onClick = OnClickSend;
        UIEventListener.Get(screen.GetUINode("CloseBtn").gameObject).onClick = OnClickClose;

        UIScreen mask = CreateScreen("ScreenMask");
        mask.click = true;
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        mailData = null;
        sending = false;
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "sendMail" || !sending)
        {
            return false;
        }
        sending = false;
        bool sent = data != null && data.Type == JTokenType.Object && FC.Util.ParseInt(data["status"], 0) == 1;
        if (sent && isMyInTop())
        {
            PopState();
        }
        string text = StringUtil.GetString(sent ? "mail.send.success" : "mail.send.failed");
        PushState("confirmDialoge", new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK));
        return true;
    }

    /// <summary>
    /// A mail needs a receiver and a text, and a subject unless it goes without one.
    /// </summary>
    private void OnClickSend(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        if (sending)
        {
            return;
        }
        string to = toInput.value.Trim();
        string subject = mailData.nullSubject ? string.Empty : subjectInput.value.Trim();
        string body = bodyInput.value;
        if (string.IsNullOrEmpty(to) || string.IsNullOrEmpty(body.Trim()) || (!mailData.nullSubject && string.IsNullOrEmpty(subject)))
        {
            PushState("confirmDialoge", new ConfirmDialogeData(StringUtil.GetString("mail.send.incomplete"), string.Empty, ConfirmDialogeData.ButtonFlag.OK));
            return;
        }
        Request request = GetRequest("sendMail");
        request.AddData("toName", to);
        // The uid is known only when the receiver was filled in by the caller and kept.
        if (mailData.sendToUid > 0 && to == mailData.sendToName)
        {
            request.AddData("toUid", mailData.sendToUid);
        }
        request.AddData("subject", subject);
        request.AddData("body", body);
        sending = true;
        SendRequest(request);
    }

    private void OnClickClose(GameObject obj)
    {
        PopState();
    }
}
