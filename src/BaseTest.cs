using System.Collections.Generic;
using UnityEngine;
using FC.UI;

/// <summary>
/// Base of the debug test scenes: a column of buttons, one for each entry the scene puts in
/// btnDic, each calling its function when touched. RealRect is the area the buttons take; the
/// scene draws its own output below it in OnPostGUI, which is called every frame after the
/// buttons are set up.
/// </summary>
public class BaseTest : MonoBehaviour
{
    protected delegate void Func_Ptr();

    protected Dictionary<string, Func_Ptr> btnDic = new Dictionary<string, Func_Ptr>();

    protected Rect RealRect = new Rect();

    private const float ButtonHeight = 60f;

    private bool started;

    protected virtual void InitBtnDic()
    {
    }

    protected virtual void InitPostStart()
    {
    }

    void Start()
    {
        InitBtnDic();

        ScreensManager screens = ScreensManager.Instance ?? new ScreensManager(new UIConfig());
        UIScreen screen = new GameObject(GetType().Name).AddComponent<UIScreen>();
        float y = 0f;
        foreach (KeyValuePair<string, Func_Ptr> entry in btnDic)
        {
            GameObject button = new GameObject(entry.Key);
            button.transform.parent = screen.transform;
            UIButton node = button.AddComponent<UIButton>();
            node.position = new Vector2(0f, y);
            node.size = new Vector2(Screen.width, ButtonHeight);
            Func_Ptr function = entry.Value;
            UIEventListener.Get(button).onClick = delegate(GameObject go) { function(); };
            y += ButtonHeight;
        }
        RealRect = new Rect(0f, 0f, Screen.width, y);
        screens.PushScreen(screen, ScreenLayers.FullScreen);

        InitPostStart();
        started = true;
    }

    void LateUpdate()
    {
        if (started)
        {
            SendMessage("OnPostGUI", SendMessageOptions.DontRequireReceiver);
        }
    }
}
