/*
 * Drives the guild creation screen, and needs a GuildVO to open. OnEnter builds the screen, shows
 * the gold price in white or red, locks the create button when the player lacks gold and localizes
 * the labels. A create click reads the join type from the check boxes and trims the name. It then
 * checks that the name uses only letters, digits or underscores and is 3 to 16 characters long,
 * and either shows a dialog or sends a "createGuild" request. A later "getGuild" event, while the
 * screen is shown, moves on to crest editing with the first-time flag set.
 */
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

class GameStateGuildCreate : GameState
{
    public const string StateName = "GuildCreate";

    /// <summary>
    /// Set from the OnEnter argument; its needGold decides the price colour and whether the create
    /// button can be used.
    /// </summary>
    private GuildVO guildData;

    private UINode createBtn;
    private UIInput nameInput;
    private UIInput descInput;

    private UICheckBox anyCheckBox;
    private UICheckBox confirmCheckBox;
    private UICheckBox inviteCheckBox;

    /// <summary>
    /// Reused on every click; all three fields are overwritten before the name check runs.
    /// </summary>
    private CreateInfo createInfo = new CreateInfo();
    /// <summary>
    /// Join type sent to the server: 1 for any, 2 for approval, 3 for invite. It keeps its last
    /// value when no box is checked.
    /// </summary>
    private int joinType = 1;

    /// <summary>
    /// ShowMask(true) stores the pushed mask screen here; ShowMask(false) removes the mask by name
    /// only.
    /// </summary>
    private UIScreen backMaskScreen;

    public override string id { get { return StateName; } }

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnEnter(object data)
    {
        this.guildData = data as GuildVO;
        if (this.guildData == null)
        {
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildCreate!");
            // PopState does not return from this method, so OnEnter returns right after it.
            PopState();
            return;
        }

        UIScreen root = CreateScreen(StateName);
        anyCheckBox  = root.GetUINode("AnyCheckBox") as UICheckBox;
        // Starting with "any" checked matches the default joinType of 1.
        anyCheckBox.isChecked = true;
        confirmCheckBox = root.GetUINode("ApprovalCheckBox") as UICheckBox;
        inviteCheckBox = root.GetUINode("InviteCheckBox") as UICheckBox;
        
        UINode nameTest = root.GetUINode("NameTextBg");
        nameInput = nameTest.GetComponent<UIInput>();

        UINode desc = root.GetUINode("DescTextBg");
        descInput = desc.GetComponent<UIInput>();

        // Example: gold 500 and needGold 1000 give false, so the button flag is off and the price
        // turns red.
        bool bEnoughGold = PlayerInfoUtil.gold >= this.guildData.needGold;
        createBtn = root.GetUINode("createBtn");
        if (createBtn != null)
        {
            createBtn.click = bEnoughGold;
            UIEventListener listener = UIEventListener.Get(createBtn.gameObject);
            listener.onClick = OnClickCreateBtn;
        }

        UILabel price = root.GetUINode("price") as UILabel;
        if (price != null)
        {
            price.SetData(guildData.needGold.ToString());
            if (bEnoughGold)
            {
                price.color = Color.white;
            }
            else
            {
                price.color = Color.red;
                // When gold is short, the button's sliced data is replaced with its pressed slice
                // data.
                UIButtonSliced createBtnSliced = createBtn as UIButtonSliced;
                (createBtnSliced as UISpriteSliced).slicedData = createBtnSliced.pressSliceData;
            }
        }

        UINode closeBtn = root.GetUINode("CloseBtn");
        if (closeBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
            listener.onClick = OnClickCloseBtn;
        }
        
        // Each ui_id must name a UILabel on this screen, because fixHardCodeStr calls SetData on
        // the cast result.
        fixHardCodeStr(root, "create_title", "guild.create.title");
        fixHardCodeStr(root, "StaticName", "guild.create.guildname");
        fixHardCodeStr(root, "nameTip", "guild.create.guildnameDesc");
        fixHardCodeStr(root, "StaticJoinType", "guild.create.jointype.title");
        fixHardCodeStr(root, "anylabel", "guild.create.jointype.any");
        fixHardCodeStr(root, "approvelabel", "guild.create.jointype.approval");
        fixHardCodeStr(root, "invitelabel", "guild.create.jointype.invite");
        fixHardCodeStr(root, "descStatic", "guild.create.desc.title");
        fixHardCodeStr(root, "DescTip", "guild.create.desc.tip");
        fixHardCodeStr(root, "createLabel", "guild.CreatOrJoin.create");

        PushScreen(root);
    }

    /// <summary>
    /// Looks up the localized text for string_id and writes it into the label named ui_id.
    /// </summary>
    void fixHardCodeStr(UIScreen root, string ui_id, string string_id)
    {
        string str = StringUtil.GetString(string_id);
        UILabel label = root.GetUINode(ui_id) as UILabel;
        label.SetData(str);
    }

    protected override void OnLeave()
    {
        // Removes the screen that OnEnter pushed.
        PopScreen();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getGuild":
                {
                    // While this screen is hidden the event is left unhandled (false), so another
                    // state can take it.
                    if (!this.isShow)
                    {
                        return false;
                    }

                    GuildVO guildData = FC.JSON.ParseObject<GuildVO>(data.ToString());
                    // Setting this before the switch makes the crest editor treat the crest as a
                    // first edit, where both Save and Close submit the crest.
                    GameStateGuildEditCrest.bFirstTimeEditCrest = true;
                    GameStateDownload.GotoState("GuildEditCrest", guildData, GuildCrestUtil.GetGuildCrestOtaPath(), false);

                    return true;
                }
            default:
                {
                    return false;
                }
        }
    }

    void ShowMask(bool show)
    {
        if (show)
        {
            this.backMaskScreen = this.CreateScreen("ScreenMask");
            this.PushScreen(this.backMaskScreen);
        }
        else
            this.RemoveScreen("ScreenMask");
    }

    void OnClickCreateBtn(GameObject obj)
    {
        getJoinType();
        createInfo.joinType = joinType;
        createInfo.name = nameInput.value.Trim();
        createInfo.desc = descInput.value;

        // The name is trimmed first, so "  ab " becomes "ab" (length 2) and fails. "my guild"
        // fails because of its inner space, and "Guild_01" passes.
        if (!IsValidGuildString(createInfo.name) || createInfo.name.Length < 3 ||
            createInfo.name.Length > 16)
        {
            string title = StringUtil.GetString("guild.create.guildnameDesc");
            ConfirmDialogeData data = new ConfirmDialogeData(title, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
            // Shows an OK-only dialog with the name rules and returns without sending anything.
            PushState("confirmDialoge", data);
            return;
        }
        Request request = GameState.GetRequest("createGuild");
        request.AddData("name", createInfo.name);
        request.AddData("description", createInfo.desc);
        request.AddData("type", createInfo.joinType);

        SendRequest(request);
    }

    void OnClickCloseBtn(GameObject obj)
    {
        // Returns to the quest explore state if it is on the stack, and goes to "chrome"
        // otherwise.
        if (IsStateInStack("questexplore"))
        {
            PopState();
        }
        else
        {
            GotoState("chrome");
        }
    }

    /// <summary>
    /// Each char must be '_' or pass char.IsLetterOrDigit, which also accepts non-Latin letters. An
    /// empty string returns true, so the caller's length check is what rejects it.
    /// </summary>
    public static bool IsValidGuildString(string name)
    {
        char[] chars = name.ToCharArray();
        foreach (char c in chars)
        {
            if (c != '_' && !char.IsLetterOrDigit(c))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Priority runs any, then approval, then invite. If no box is checked, joinType keeps its
    /// earlier value.
    /// </summary>
    private void getJoinType()
    {
        if (anyCheckBox.isChecked)
        {
            joinType = 1;
        }
        else if (confirmCheckBox.isChecked)
        {
            joinType = 2;
        }
        else if (inviteCheckBox.isChecked)
        {
            joinType = 3;
        }
    }
}
