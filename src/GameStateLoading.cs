/*
 * Keeps the loading screen and its progress bar. Static fields hold the target progress, the
 * smoothed displayed value and a shown flag, so other code can drive loading without holding this
 * state. Each update moves the displayed value toward the target. The bar and percent text are
 * redrawn while shown, and when the rounded percent reaches 100 the state disables itself and
 * clears the flag. Changing the flag emits "OnLoading" with the new value.
 */
using UnityEngine;
using FC.Net;
using FC.State;
using FC.UI;

public class GameStateLoading : GameState
{
    public const string StateName = "loading";
    public static float smooth_ = 1f;
    private static bool _isLoadingShow;

    // Fields
    public static float progress_;
    /// <summary>
    /// Displayed progress, chased toward progress_ by SmoothDamp in OnUpdate; speed_ holds the
    /// SmoothDamp velocity between frames.
    /// </summary>
    public static float progressAnim_;
    private UIScreen uiLoading;
    private float speed_;

    // Properties
    public override string id
    {
        get
        {
            return "loading";
        }
    }

    public override bool IsStatic
    {
        get
        {
            return true;
        }
    }

    public static bool isLoadingShow
    {
        get
        {
            return _isLoadingShow;
        }
        protected set
        {
            // Emits only on an actual change, so repeated sets of the same value don't fire
            // "OnLoading" twice.
            if (_isLoadingShow != value)
            { 
                _isLoadingShow = value;
                FC.Facade.Instance.emitter.Emit<bool>("OnLoading",_isLoadingShow);
            }
        }
    }

    public static float progress
    {
        get
        {
            return GameStateLoading.progress_;
        }
        set
        {
            // Out-of-range input is clamped, e.g. 1.3 is stored as 1 and -0.2 as 0.
            GameStateLoading.progress_ = Mathf.Clamp01(value);
        }
    }

    public static float smooth
    {
        get
        {
            return GameStateLoading.smooth_;
        }

        set
        {
            GameStateLoading.smooth_ = value;
        }
    }

    public static void Reset()
    {
        // Clears both values, unlike OnLeave, which resets only the target.
        progress_ = 0f;
        progressAnim_ = 0f;
    }

    public override void Initialize()
    {
    }

    public  override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
    {
        return false;
    }

    protected override void OnEnter(object data)
    {
        isLoadingShow = true;
        uiLoading = CreateScreen("loading");
        // Pushed into group 21 before its nodes are filled in.
        PushScreen(uiLoading, 21);

        UINode ui_bg = uiLoading.GetUINode("ID_BG");

        ui_bg.SetData("Loading/common_bg_loading");

        UINode ui_lang = uiLoading.GetUINode("language_id");

        ui_lang.SetData(AppMgr.GetAppLang());

        UITextureAdapter adapter = ui_bg.gameObject.AddComponent<UITextureAdapter>();
        adapter.widget = ui_bg as UIWidget;
        adapter.Applay();

        UpdateProgress();
    }

    protected override void OnLeave()
    {
        UINode ui_bg = uiLoading.GetUINode("ID_BG");
        if (ui_bg != null)
        {
            FC.Debug.Log("======Loading size:{0}*{1}", ui_bg.size.x, ui_bg.size.y);
        }

        uiLoading = null;
        ClearScreensCreated();
        progress_ = 0f;
    }

    public override void OnUpdate()
    {
        // Smoothing runs every frame even while hidden, with a 0.5 s smooth time, so the displayed
        // value keeps moving toward the target.
        progressAnim_ = Mathf.SmoothDamp(progressAnim_, progress_, ref speed_, 0.5f);
        progressAnim_ = Mathf.Clamp01(progressAnim_);
        if (!isShow || null == uiLoading)
            return;
        UpdateProgress();
    }

    protected void UpdateProgress()
    {
        UINode ui_progress = uiLoading.GetUINode("ID_Progress");
        UINode ui_progress_text = uiLoading.GetUINode("ID_ProgressText");

        // Rounded to a whole percent, so 0.996 gives 100 and ends loading before the smoothed
        // value exactly reaches 1.
        int pencent = Mathf.RoundToInt(progressAnim_ * 100);
        ui_progress.SetData(progressAnim_);
        ui_progress_text.SetData(pencent.ToString() + "%");

        if (pencent >= 100)
        {
            // The finish check sits in the redraw path, so it only fires while the screen is shown
            // and uiLoading is set.
            DisableState("loading");
            isLoadingShow = false;
        }
    }

}
