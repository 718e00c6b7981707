using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The player's Privetor ID: whether this game account is bound to one and the mail it is bound
/// with (both kept on the device, KID). Settings pushes it with false; it draws over the settings
/// screen, in group 18 with its mask, like the other account popups.
/// </summary>
public class GameStatePrivetorID : GameState
{
    public const string StateName = "PrivetorID";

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
        UIScreen screen = CreateScreen(StateName);
        UIEventListener.Get(screen.GetUINode("ID_Close").gameObject).onClick = OnClose;

        bool bound = KID.isBindPrivetorId && !string.IsNullOrEmpty(KID.privetor_mail);
        screen.GetUINode("ID_Status").SetData(StringUtil.GetString(bound ? "privetorid.bound" : "privetorid.unbound"));
        screen.GetUINode("ID_Mail").SetData(bound ? KID.privetor_mail : string.Empty);

        UIScreen mask = CreateScreen("ScreenMask");
        mask.click = true;
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    private void OnClose(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        PopState();
    }
}
