/*
 * Plays a boss-entrance sequence and then starts a PVE battle. BattlePVE stores the boss id, scene
 * type, message type and message key in static fields, then pushes this state with the battle id
 * as its data. OnEnter binds the screen nodes and starts the eye effect. Animation events on the
 * boss panel first fly the boss figure in and then show a scaling message. When the message tween
 * ends, a 500 ms delay runs the teardown, which pops this state and hands the stored values to
 * GameStateVersus.BattleVersusPVE.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.State;

public class BossAppearEffectState : GameState
{   
    public const string StateName = "bossappeareffect";

    /// <summary>
    /// Indexed by (int)mBattleMsg, so its order must follow BossBattleMsgType's numeric values: 0
    /// gives "bossBattle" and 1 gives "questBossBattle".
    /// </summary>
    public string[] BattleMsgName = {"bossBattle", "questBossBattle" };

    private UILabel  mMessageText;
    private UINode   mMessageShower;
    private UINode   mBossAppearEye;
    private UINode   mBossAppearBossPanel;
    private UINode   mBossAppearBoss3;

    /// <summary>
    /// These statics are written by BattlePVE before the push and read later by OnEnter and
    /// OnMessageFinish_Do. They keep their values until the next BattlePVE call.
    /// </summary>
    private static int mBossId=0;
    private static BossBattleMsgType mBattleMsg;
    private static BattleSceneType   mSceneType;
    private static string            mBossAppearMessage;

    private int mBattleId;
    private int mBossAppearCardId;

    public override string id
    {
        get
        {
            return StateName;
        }
    }
    
    protected override void OnEnter(object data = null)
    {
        UIScreen screen = CreateScreen(id);

        mMessageShower          = screen.GetUINode("qe_message_panel");
        mMessageText            = screen.GetUINode("qe_message_text") as UILabel;
        mBossAppearEye          = screen.GetUINode("bossappear_eyes") as UI3DEffectLoader;
        
        mBossAppearBossPanel    = screen.GetUINode("bossappear_boss");
        // The panel starts hidden and its animation-end listener is attached before
        // ShowBossAppearEffect activates it, so the panel's animation events reach
        // OnBossAppearBossEnd.
        mBossAppearBossPanel.gameObject.SetActive(false);
        UIEventListener.Get(mBossAppearBossPanel.gameObject).onAnimationEnd = OnBossAppearBossEnd;

        mBossAppearBoss3        = screen.GetUINode("bossappear_boss3");

        // Unboxes the battle id that BattlePVE passed to PushState; this throws if data is null or
        // not a boxed int.
        mBattleId = (int)data;

        // The boss id stored by BattlePVE is used here as the card id for the figure shown later.
        ShowBossAppearEffect(mBossId);

        GameState.DisableState("Background");
        GameState.DisableState("menu");
        PushScreen(screen, 10);
    }

    protected override void OnLeave()
    {
        PopScreen(10);         
    }

    protected override void OnPaused()
    {
    }

    protected override void OnContinued(string prevID)
    {
    }

    public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
    {
        return false;
    }

    private void ShowMessage(bool show, string key)
    {
        if (show)
        {
            mMessageShower.gameObject.SetActive(true);
            // The tween restarts from its beginning on every show, and finishedFunction chains the
            // end of the scale animation into OnMessageFinish.
            UITweenScale tween = mMessageShower.GetComponent<UITweenScale>();
            tween.ResetToBeginning();
            tween.Play(true);

            // init text
            mMessageText.text = StringUtil.GetString(key);
            tween.finishedFunction = OnMessageFinish;

            // sound
            SoundHelper.PlaySFX("SFX/Quest/BossAppear");

            GameState.DisableState("menu");
        }
        else
        {
            mMessageShower.gameObject.SetActive(false);
        }
    }

    private void ShowBossAppearEffect(int cardId)
    {
        mBossAppearEye.gameObject.SetActive(true);
        mBossAppearBossPanel.gameObject.SetActive(true);
        mBossAppearCardId = cardId;

        // SFX
        SoundHelper.PlaySFX("SFX/Boss/EyeFlaming");
    }

    /// <summary>
    /// Any event parameter other than "eyes_sound", including null, shows the message, so every
    /// such event on the panel triggers ShowMessage again.
    /// </summary>
    void OnBossAppearBossEnd(string param)
    {
        if (param == "eyes_sound")
        {
            SoundHelper.PlaySFX("SFX/Boss/FlyIn");

            // Binds the stored card id to the bossappear_boss3 node at a 1.3 scale.
            UIDataLinkFigure figureLink = UIDataLinkFigure.Link(mBossAppearBoss3,
               string.Empty, string.Empty, 0f, 1.3f, 1.3f);

            figureLink.SetCardID(mBossAppearCardId);
        }
        else
        {
            ShowMessage(true, mBossAppearMessage);
        }
    }

    public void OnMessageFinish()
    {
        // Waits 500 ms after the message tween before the teardown runs.
        Coroutines.SetTimeout(OnMessageFinish_Do, 500);
    }

    void OnMessageFinish_Do()
    {
        mMessageShower.gameObject.SetActive(false);
        mBossAppearEye.gameObject.SetActive(false);
        mBossAppearBossPanel.gameObject.SetActive(false);
        // The state is popped before the battle starts; the static fields and mBattleId are still
        // read afterwards for the versus call.
        PopState();
        
        GameStateVersus.BattleVersusPVE(mBattleId, mSceneType, BattleMsgName[(int)mBattleMsg]);
    }

    /// <summary>
    /// Entry point for the whole sequence; the boss id, scene type, message type and message key
    /// must be set here because OnEnter reads them from the statics.
    /// </summary>
    public static void BattlePVE(int battleId, int bossId, BattleSceneType sceneType, BossBattleMsgType msgType, string bossAppearMessage)
    {
        mBossId   = bossId;
        mSceneType = sceneType;
        mBattleMsg = msgType;
        mBossAppearMessage = bossAppearMessage;

        GameState.PushState(StateName, battleId);
    }   
}
