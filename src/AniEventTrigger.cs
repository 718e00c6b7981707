using UnityEngine;

/// <summary>
/// Sits on an animated box and hands the animation's event to the game: the clip calls
/// OnAniEvent at its key frame, which runs the action set with SetTrigger.
/// </summary>
public class AniEventTrigger : MonoBehaviour
{
    private System.Action trigger;

    public void SetTrigger(System.Action action)
    {
        trigger = action;
    }

    /// <summary>Called by the animation's event.</summary>
    public void OnAniEvent()
    {
        if (trigger != null)
        {
            trigger();
        }
    }
}
