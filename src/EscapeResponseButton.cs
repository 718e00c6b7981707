using UnityEngine;

/// <summary>
/// Makes its GameObject's OnClick an Escape responder at the set priority while enabled, and
/// removes it when disabled.
/// </summary>
public class EscapeResponseButton : MonoBehaviour {
    public int priority = 0;
    void OnEnable()
    {
        EscapeResponseManager.RegisterResponse(this.gameObject, "OnClick", priority);
    }
    void OnDisable()
    {
        EscapeResponseManager.UnRegisterResponse(this.gameObject);
    }
}
