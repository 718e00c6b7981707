/*
 * Boots the game from a Unity MonoBehaviour. Start parses JSON config assets into a FacadeConfig
 * and pre-initializes Facade. It loads the string table, then fully initializes Facade and
 * registers every game state. After that it starts the bundle-mounting coroutine, sets up sound,
 * OTA, app and push services, and shows the loading state unless this is a debug build. The order
 * matters: PreInit has to run before the string store is written, that write comes before
 * Initialize, and the states have to be registered before anything switches to one by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.State;

public class start : MonoBehaviour
{
    void Start()
    {
        // Only the server address is set from a literal; every other config field comes from the
        // assets loaded below.
        FacadeConfig config = new FacadeConfig();

        config.serverUrl = "http://dev.cardserver.example/cardserver/public/";

        // Each config asset is parsed with JSON.ParseObject into the type that the matching
        // FacadeConfig field expects.
        TextAsset asset1 = Assets.Load<TextAsset>("config/NetEvent");
        config.netConfig = JSON.ParseObject<FC.Net.NetEventsConfig>(asset1.text);

        TextAsset asset2 = Assets.Load<TextAsset>("config/DataStore");
        config.dsConfig = JSON.ParseObject<FC.DS.DataStoreConfig>(asset2.text);

        TextAsset asset3 = Assets.Load<TextAsset>("config/UIConfig");
        config.uiConfig = JSON.ParseObject<FC.UI.UIConfig>(asset3.text);

        TextAsset asset4 = Assets.Load<TextAsset>("config/SceneConfig");
        config.sceneConfig = JSON.ParseObject<FC.Scene.SceneConfig>(asset4.text);

        // 应急，在起来之前preInit，取词组
        Facade.Instance.PreInit(config);
        // Writes the raw DS_string text into the "string" store with an empty key, so StringUtil
        // has its table before Initialize and the states run.
        TextAsset tx = Assets.Load<TextAsset>("config/DS_string");
        Facade.Instance.dataStoreManager.SetValue<string>("string", string.Empty, tx.text);

        // Initialize gets the same config object that PreInit received.
        Facade.Instance.Initialize(config);

        // States are registered before the coroutine starts, because its bundle callback switches
        // to "selectserver" by name.
        RegisterUIState();
        Coroutines.Run(StartAsycProcess());

        // SoundHelper is handed this MonoBehaviour before it plays the loading music.
        SoundHelper.Init(this);
        SoundHelper.PlayBG("MUS/Loading", true);

        // OTA is set up after Facade and the coroutine have started. The coroutine polls
        // CoreOTA.fileMgr, so it waits here until this setup has loaded the built-in content.
        RENNOTO.CoreOTA.GetInstance("default").Init(30);
        RENNOTO.CoreOTA.fileMgr.DEBUG_FORCE_USE_BUILDIN = false;

        AppMgr.Init();

		PrivetorLab.KPush.PushMgr.init();

		// In debug builds the loading state is never activated here.
		if (PrivetorLab.SSBuild.isDebug == false)
            ShowLoading();
	}


    /// <summary>
    /// Creates and registers one instance of each game state, grouped by feature. ShowLoading and
    /// the bundle callback later switch to states by name ("loading", "selectserver"), so
    /// registration has to happen before them.
    /// </summary>
    void RegisterUIState()
    {
        Facade.Instance.stateManager.Register(new GameStateMenu());
        Facade.Instance.stateManager.Register(new GameStateBackground());
        Facade.Instance.stateManager.Register(new GameStateLoading());
        Facade.Instance.stateManager.Register(new GameStateConnecting());
        Facade.Instance.stateManager.Register(new GameStateDownload());
        Facade.Instance.stateManager.Register(new GameStateLogin());

        Facade.Instance.stateManager.Register(new GameStateCardProfile());
        Facade.Instance.stateManager.Register(new GameStateSummon());
        Facade.Instance.stateManager.Register(new GameStateSummonResult());
        Facade.Instance.stateManager.Register(new GameStateSummonAnimation());
        Facade.Instance.stateManager.Register(new GameStateGetReward());
        Facade.Instance.stateManager.Register(new QuestMainState());
        Facade.Instance.stateManager.Register(new QuestExplore());
        Facade.Instance.stateManager.Register(new CardRewardState());
        Facade.Instance.stateManager.Register(new QuestDialogState());
        Facade.Instance.stateManager.Register(new PointApplyState());

        Facade.Instance.stateManager.Register(new BossListState());
        Facade.Instance.stateManager.Register(new BossAppearState());
        Facade.Instance.stateManager.Register(new BossDamageRankState());
        Facade.Instance.stateManager.Register(new BossAppearEffectState());

        Facade.Instance.stateManager.Register(new CityEventRewardState());
        Facade.Instance.stateManager.Register(new CityEventRankDialogState());
        Facade.Instance.stateManager.Register(new CityEventGenRewardDialogState());

        Facade.Instance.stateManager.Register(new PaymentState());
        Facade.Instance.stateManager.Register(new GameInventoryState());
        Facade.Instance.stateManager.Register(new InventoryEffectState());
        Facade.Instance.stateManager.Register(new GameStateLevelup());
        Facade.Instance.stateManager.Register(new GameStateAchievement());
        Facade.Instance.stateManager.Register(new GameStateGameCenterDialog());

        Facade.Instance.stateManager.Register(new GameStateSelectServer());
        Facade.Instance.stateManager.Register(new GameStateChrome());
        Facade.Instance.stateManager.Register(new GameStateShop());
        Facade.Instance.stateManager.Register(new GameStatePlayerInfo());
        Facade.Instance.stateManager.Register(new GameStateConfirmDialoge());
        Facade.Instance.stateManager.Register(new GameStateUserItemPrompt());
        Facade.Instance.stateManager.Register(new GameStateSellCard());
        Facade.Instance.stateManager.Register(new GameStateEvolveCard());
        Facade.Instance.stateManager.Register(new GameStateEnhanceCard());
        Facade.Instance.stateManager.Register(new GameStateEnhanceAnimation());
        Facade.Instance.stateManager.Register(new GameStateEnhanceResult());
        Facade.Instance.stateManager.Register(new GameStateEvolveResult());
        Facade.Instance.stateManager.Register(new GameStateEvolveAnimation());
        Facade.Instance.stateManager.Register(new GameStateUICursor());
        //party
        Facade.Instance.stateManager.Register(new GameStateParty());
        Facade.Instance.stateManager.Register(new GameStateEditParty());
        Facade.Instance.stateManager.Register(new GameStateSaveParty());
        Facade.Instance.stateManager.Register(new GameStateComboInfo());
        Facade.Instance.stateManager.Register(new GameStateTeamBonus());
        //rate
        Facade.Instance.stateManager.Register(new GameStateRate());
        //battle
        Facade.Instance.stateManager.Register(new GameStateBattle());
        //Versus
        Facade.Instance.stateManager.Register(new GameStateVersus());
        Facade.Instance.stateManager.Register(new GameStatePVPResult());
        Facade.Instance.stateManager.Register(new GameStatePVEResult());

        Facade.Instance.stateManager.Register(new GameStateArenaLobby());
        Facade.Instance.stateManager.Register(new GameStateSmallArena());
        Facade.Instance.stateManager.Register(new GameStatePVPRewardDialog());
        Facade.Instance.stateManager.Register(new GameStatePVPRankingDialog());
        Facade.Instance.stateManager.Register(new GameStateSmallArenaRefresh());

        //Settings
        Facade.Instance.stateManager.Register(new GameStateSettings());
        Facade.Instance.stateManager.Register(new GameStatePrivetorID());
        Facade.Instance.stateManager.Register(new GameStatePrivetorIDSignUp());
        Facade.Instance.stateManager.Register(new GameStateLanguage());
        Facade.Instance.stateManager.Register(new GameStateLoginReward());
        Facade.Instance.stateManager.Register(new GameStateLoginRewardDetail());
        Facade.Instance.stateManager.Register(new GameStateHelp());
        Facade.Instance.stateManager.Register(new GameStateMail());
        Facade.Instance.stateManager.Register(new GameStateNewMessage());
        Facade.Instance.stateManager.Register(new GameStateMessageInfo());
        Facade.Instance.stateManager.Register(new GameStateSentInfo());
        Facade.Instance.stateManager.Register(new GameStateMailAttachments());
        Facade.Instance.stateManager.Register(new GameStateNotificationInfo());
        Facade.Instance.stateManager.Register(new GameStateFTE());
        Facade.Instance.stateManager.Register(new GameStateStoryBoard());
        Facade.Instance.stateManager.Register(new GameStateFaction());
		
		Facade.Instance.stateManager.Register(new GameStateCardDesc());
		Facade.Instance.stateManager.Register(new GameStateChatDialoge());
		
		Facade.Instance.stateManager.Register(new GameStateBeginnerOffer());

        Facade.Instance.stateManager.Register(new GameStateMiniGame());
        Facade.Instance.stateManager.Register(new GameStateMiniGameConfirm());

        Facade.Instance.stateManager.Register(new GameStateEventCenter());
        //WorldBoss
        Facade.Instance.stateManager.Register(new GameStateSyvoRa());
        Facade.Instance.stateManager.Register(new GameStateSyvoRaJoinSign());

        Facade.Instance.stateManager.Register(new GameStateCountryList());
        Facade.Instance.stateManager.Register(new GameStateDatePicker());
       

        //scorebattle
        Facade.Instance.stateManager.Register(new GameStateTournamentReward());

        //guild
        Facade.Instance.stateManager.Register(new GameStateGuildGate());
        Facade.Instance.stateManager.Register(new GameStateGuildCreate());
        Facade.Instance.stateManager.Register(new GameStateGuildJoin());
        Facade.Instance.stateManager.Register(new GameStateGuildMain());
        Facade.Instance.stateManager.Register(new GameStateGuildEditCrest());
        Facade.Instance.stateManager.Register(new GameStateGuildInvite());
        Facade.Instance.stateManager.Register(new GameStateGuildShop());
        Facade.Instance.stateManager.Register(new GameStateGuildAddGold());
        Facade.Instance.stateManager.Register(new GameStateOtherGuildInfo());

        Facade.Instance.stateManager.Register(new GameStateGuildSummonBoss());
        Facade.Instance.stateManager.Register(new GameStateGuildSummonBattleDetail());
        Facade.Instance.stateManager.Register(new GameStateGuildSummonBossResult());

		Facade.Instance.stateManager.Register(new GameStateOfferTool());

        //world map state to change world
        Facade.Instance.stateManager.Register(new GameStateWorldChange());

        //debug 
        Facade.Instance.gameObject.AddComponent<DebugKey>();

        // Routes UICamera's generic events to the Facade object, the same object DebugKey was just
        // added to.
        FC.UI.UICamera.genericEventHandler = Facade.Instance.gameObject;

        // 初始化第三方登录SDK
        ThirdLoginMgr.Instance.Intialize();
    }

    private void ShowLoading()
    {

        // Reset runs before activation, and progress and smooth are set afterwards, so the values
        // are not overwritten by the reset.
        GameStateLoading.Reset();
        GameState.ActiveState("loading");
        GameStateLoading.progress = 0.2f;
        GameStateLoading.smooth = 3.0f;
    }

    /// <summary>
    /// Mounts the asset bundles once the built-in content is ready. It first yields one frame so
    /// Start finishes, then polls once per frame until both the "bundle" file manager and the OTA
    /// file manager report their built-in content loaded.
    /// </summary>
    IEnumerator StartAsycProcess()
    {
        yield return null;


        RENNOTO.KFileMgr fm = RENNOTO.KFileMgr.GetInstance("bundle");
        while(fm.buildInContentLoaded == false || RENNOTO.CoreOTA.fileMgr.buildInContentLoaded == false)
        {
            // In a Unity coroutine any plain yielded value, such as 1, waits one frame.
            yield return 1;
        }

        // The bundle config is applied before any bundle is mounted.
        Bundles.SetConfig();

        // The callback receives a list of failed paths, ignores it, and always goes to the
        // "selectserver" state.
        Bundles.MountList(new string[]{
				"Buff",
				"TeamBuff",
				"Card",
				"Chrome",
				"Combo",
				"Common",
                "FTE",
                "Font",
				"Item",
				"LoginReward",
				"Party",
				"Quest",
				"Upgrade",
				"effect",
                "Arena",
                "Summon",
                "SummonBoss",
                "Guild",
                "UI",
            }, (List<string> failedPath) =>
            {
                Facade.Instance.stateManager.GotoState("selectserver");
            });

        // Yields one last frame before the coroutine ends.
        yield return null;
    }
}
