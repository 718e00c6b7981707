using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// A quest command's message: QuestExplore.OpenDialog pushes it with the text to show. A tap
/// closes it; popping it ends the quest command, and QuestExplore, on top again, sees
/// "questdialog" as the state that left.
/// </summary>
public class QuestDialogState : GameState
{
    public const string StateName = "questdialog";

    private UILabel content;

    public override string id
    {
        get { return StateName; }
    }

    /// <summary>
    /// False keeps the quest scene visible under the dialog.
    /// </summary>
    public override bool HidePrevious
    {
        get { return false; }
    }

    /// <summary>
    /// Mask and screen go to group 18 and are taken away again in OnLeave. On an exception the
    /// mask is lifted and the command finished, so the quest command queue does not stall.
    /// </summary>
    protected override void OnEnter(object data)
    {
        try
        {
            QuestEventMgr.ShowMask(true, 18);
            UIScreen screen = CreateScreen(StateName);
            UINode panel = screen.GetUINode("Panel");
            UIEventListener.Get(panel.gameObject).onClick = OnClose;
            content = screen.GetUINode("ID_Content") as UILabel;
            content.SetData(data as string ?? string.Empty);
            SoundHelper.PlaySFX("UI/ScrollOpen", 1);
            PushScreen(screen, 18);
        }
        catch (System.Exception e)
        {
            FC.Debug.LogError("QuestDialogState error message is " + e.Message + " stack is " + e.StackTrace);
            QuestEventMgr.ShowMask(false, 18);
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    protected override void OnLeave()
    {
        QuestEventMgr.ShowMask(false, 18);
        PopScreen(18);
        QuestEventMgr.Instance.ActionFinished();
    }

    private void OnClose(GameObject go)
    {
        PopState();
    }
}
