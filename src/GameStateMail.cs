using FC;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The mailbox: the player's mails (store "DataStore_Mail", from the server's "getMails" reply),
/// the one picked shown in full, a reply to its sender and a new mail. Module.Goto("mail") enters
/// it with true, which asks the server for the mails again; the side menu writes a new mail or
/// goes home.
/// </summary>
public class GameStateMail : GameState
{
    public const string StateName = "mail";

    public const string DataStore_Mail = "DataStore_Mail";

    private UINode detailPanel;
    private UILabel detailSubject;
    private UILabel detailFrom;
    private UILabel detailBody;
    private JObject selectedMail;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_Mail);
    }

    protected override void OnEnter(object data)
    {
        if (data is bool && (bool)data)
        {
            SendRequest(GetRequest("getMails"));
        }
        UIScreen screen = CreateScreen(StateName);
        UICustomListLink list = UICustomListLink.Link<MailItemDataLink>(screen.GetUINode("MailList"), DataStore_Mail, "mails");
        list.actions.On<JObject>(MailItemDataLink.Event_OnClickMail, ShowMail);

        detailPanel = screen.GetUINode("MailDetail");
        detailSubject = screen.GetUINode("DetailSubject") as UILabel;
        detailFrom = screen.GetUINode("DetailFrom") as UILabel;
        detailBody = screen.GetUINode("DetailBody") as UILabel;
        UIEventListener.Get(screen.GetUINode("ReplyBtn").gameObject).onClick = OnClickReply;
        ShowMail(null);

        SetMenuAndBackground();
        PushScreen(screen, 10);
    }

    protected override void OnContinued(string prevID)
    {
        SetMenuAndBackground();
    }

    protected override void OnPaused()
    {
        DisableState("menu");
    }

    protected override void OnLeave()
    {
        DisableState("menu");
        selectedMail = null;
        detailPanel = null;
    }

    /// <summary>
    /// The "getMails" reply replaces the mails shown.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        if (id != "getMails")
        {
            return false;
        }
        GetDataStore(DataStore_Mail).SetValue(string.Empty, data);
        ShowMail(null);
        return true;
    }

    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("write", "sidebar.mail.write", null, OnWrite);
        menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome");
        menuData.bShowBuyGems = false;
        ActiveState("menu", menuData, true);
        ActiveState("Background", "Art/Common/background/common_bg");
        DisableState("ChatDialoge");
    }

    /// <summary>
    /// Shows the mail in the detail panel, or hides the panel for null.
    /// </summary>
    private void ShowMail(JObject mail)
    {
        selectedMail = mail;
        if (detailPanel == null)
        {
            return;
        }
        detailPanel.gameObject.SetActive(mail != null);
        if (mail != null)
        {
            detailSubject.SetData(mail.Value<string>("subject"));
            detailFrom.SetData(mail.Value<string>("fromName"));
            detailBody.SetData(mail.Value<string>("body"));
        }
    }

    private void OnWrite(GameStateMenu.MenuDataItem item)
    {
        PushState("newMessage", new MailItemVO());
    }

    /// <summary>
    /// Answers the mail shown: a new mail to its sender.
    /// </summary>
    private void OnClickReply(GameObject obj)
    {
        if (selectedMail == null)
        {
            return;
        }
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        MailItemVO reply = new MailItemVO();
        reply.sendToName = selectedMail.Value<string>("fromName");
        reply.sendToUid = Util.ParseInt(selectedMail["fromUid"], 0);
        PushState("newMessage", reply);
    }
}

/// <summary>
/// One mail of the mailbox list: subject, sender and when it came; a tap reports the mail
/// (Event_OnClickMail) to the list's listeners.
/// </summary>
public class MailItemDataLink : JObjectItemDataLink
{
    public const string Event_OnClickMail = "Event_OnClickMail";

    protected override string ClickEvent
    {
        get { return Event_OnClickMail; }
    }

    /// <summary>The whole item is tapped.</summary>
    protected override UINode ShowItem(UINode node, JObject mail)
    {
        node.GetUINode("Subject").SetData(mail.Value<string>("subject"));
        node.GetUINode("From").SetData(mail.Value<string>("fromName"));
        node.GetUINode("Time").SetData(FC.Time.FromPosixTime(mail.Value<long>("time")).ToString("yyyy-MM-dd HH:mm"));
        return node;
    }
}
