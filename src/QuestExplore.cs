/*
 * Runs the quest exploration screen. On entry it wires the UI from named nodes. It turns server
 * replies for entering an area, moving in it and city events into data-store updates, scene loads
 * and commands queued on QuestEventMgr, and it shows a side menu chosen by progress and mode. A
 * move button sends a request, pushes a scene-move command and shows an empty menu; the reply then
 * queues gold, exp, drop, coin and reward events. Animation callbacks report back through
 * ActionFinished or ReleaseAction so the next command can run, and AllCommandFinished restores the
 * menu kept in showMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.Net;
using FC.Scene;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// EN: Quest explore state.
/// JP: クエストエクスプローラー状態.
/// </summary>
public partial class QuestExplore : GameState
{
    /// <summary>
    /// EN: name of state.
    /// JP: ステートの名前。
    /// </summary>
    public const string StateName = "questexplore";

    /// <summary>
    /// Returns StateName, so the id that state switches pass to GotoState("questexplore", ...)
    /// matches this state.
    /// </summary>
    public override string id
    {
        get
        {
            return StateName;
        }
    }

    /// <summary>
    /// EN: data store id for move.
    /// JP: 動かすためのデータストアID。
    /// </summary>
    public const string DataStore_QuestMove = "questMove";
    /// <summary>
    /// EN: data store id for enter.
    /// JP: 行くためのデータストアID。
    /// </summary>
    public const string DataStore_QuestEnter = "questEnter";
    /// <summary>
    /// EN: data strore id for card.
    /// </summary>
    public const string DataStore_QuestCard = "questCard";
    /// <summary>
    /// EN: data store id for city event.
    /// </summary>
    public const string DataStore_CityEvent = "cityEventEnter";
    /// <summary>
    /// EN: data store id for drop item.
    /// </summary>
    public const string DataStore_DropItemBak = "dropitembak";
    /// <summary>
    /// EN: data store id for cityevent next reward.
    /// </summary>
    public const string DataStore_CityEventNextReward = "cityEventNextReward";

    /// <summary>
    /// Chooses between a normal quest level and a city event area. It decides which panel OnEnter
    /// shows, which menu items SetMenu and SetMenu3 build, which request the move button sends, and
    /// which questmain entry OnReturnClick2 uses.
    /// </summary>
    private enum ExcuteMode
    {
        EM_LEVEL,
        EM_CITY,
    }
    /// <summary>
    /// EN: progress label.
    /// </summary>
    private UILabel mProgressLabel;
    /// <summary>
    /// EN: exp dest node
    /// JP: 経験値宛先ノード
    /// </summary>
    private UINode mExpDestNode;
    /// <summary>
    /// EN: gold dest node
    /// JP: ゴールド宛先ノード
    /// </summary>
    private UINode mGoldDestNode;
    /// <summary>
    /// EN: Gold node.
    /// JP: ゴールドのノード。
    /// </summary>
    private UIPanel mGoldMoveNode;
    /// <summary>
    /// EN: Exp node.
    /// JP: 経験値のノード
    /// </summary>
    private UIPanel mExpMoveNOde;
    /// <summary>
    /// EN: Showed menu.
    /// </summary>
    private int showMenu = 0;
    /// <summary>
    /// EN: Ap drop panel.
    /// JP: Apのドロップパネル。
    /// </summary>
    private UIPanel mApPanel;
    /// <summary>
    /// EN: Bp drop panel.
    /// JP: Bpのドロップパネル。
    /// </summary>
    private UIPanel mBpPanel;
    /// <summary>
    /// EN: Guild gold drop panel.
    /// JP: ギルドのゴールドのドロップパネル。
    /// </summary>
    private UIPanel mGuildGoldPanel;
    /// <summary>
    /// EN: Ap num lable.
    /// JP: AP数ラベル。
    /// </summary>
    private UILabel mAPNum;
    /// <summary>
    /// EN: Bp num lable.
    /// JP: Bp数ラベル。
    /// </summary>
    private UILabel mBPNum;
    /// <summary>
    /// EN: Guild gold num lable.
    /// JP: ギルドゴールド数ラベル。
    /// </summary>
    private UILabel mGuildGoldNum;
    /// <summary>
    /// EN: Drop item root.
    /// JP: ドロップ項目のパネル。
    /// </summary>
    private UINode mDropPanel;
    /// <summary>
    /// EN: Parent Root node of drop item.
    /// JP: ドロップアイテム親ルート。
    /// </summary>
    private UINode mDropItemRoot;
    /// <summary>
    /// The three drop-item slots. ShowDropItems shows and animates each slot's parent node, and
    /// binds the item against the dropitembak data store.
    /// </summary>
    private UINode mDropItem1;
    private UINode mDropItem2;
    private UINode mDropItem3;

    /// <summary>
    /// Scene resource named by the last enter reply's "res" field; LoadExploerScene loads it when
    /// it differs from mCurrentLoadScene.
    /// </summary>
    private string mExploreScene = string.Empty;
    /// <summary>
    /// Scene resource that is loaded or loading. It is set as soon as loading starts, so a later
    /// reply with the same "res" does not load the scene again.
    /// </summary>
    private string mCurrentLoadScene = string.Empty;
    /// <summary>
    /// EN: Message node.
    /// JP: メッセージノード。
    /// </summary>
    private UINode mMessageShower;
    /// <summary>
    /// EN: Message lable.
    /// JP: メッセージラベル。
    /// </summary>
    private UILabel mMessageText;
    /// <summary>
    /// EN: Return to quest main when continued.
    /// JP: 再開時にクエストメインに戻る。
    /// </summary>
    private bool mReturnQuestMain;
    /// <summary>
    /// False from the moment a move request is sent until OnQuestMove handles the reply.
    /// AllCommandFinished sends the "FinishWalking" event only while it is true.
    /// </summary>
    private bool mReceiveQuestMoveMsg = true;
    /// <summary>
    /// Player info panel link. The move handlers disable it while walking, so the panel does not
    /// change mid-animation; OnExpMoveAniFinish and OnBattleFinished enable it again.
    /// </summary>
    private QuestInfoPanelDataLink mInfoDataLink;
    /// <summary>
    /// EN: Current excute mode.
    /// JP: 現在の実行モード。
    /// </summary>
    private ExcuteMode mExecuteMode;
    /// <summary>
    /// EN: left card node
    /// JP: 左カードノード
    /// </summary>
    private UINode mLeftCardNode;
    /// <summary>
    /// EN: left item data link
    /// JP: 左アイテムのデータリンク
    /// </summary>
    private CommonItemListDataLink mLeftItemDataLink;
    /// <summary>
    /// Root of the city event panel; OnEnter shows it, instead of mNormalLevelNode, when the mode
    /// is EM_CITY.
    /// </summary>
    private UINode mCityEventNode;
    private UINode mNormalLevelNode;
    private UITexture mCityCoin1;
    private UITexture mCityCoin2;
    /// <summary>
    /// Panel for the city coin fly-in. Its animation-end event goes to OnMoveCoinEnd.
    /// </summary>
    private UINode mCityMoveCoinPanel;
    private UITexture mMoveCityCoin;
    private UILabel mMoveCoinText;
    /// <summary>
    /// Shows the city event score. OnQuestMove writes it without the pending bonus, and
    /// OnMoveCoinEnd adds the bonus when the coin animation ends.
    /// </summary>
    private UILabel mScoreText;
    private UILabel mRankText;
    private UILabel mNextScoreText;
    /// <summary>
    /// Node that shows the next city reward item, linked to the cityEventNextReward or
    /// cityEventEnter data store.
    /// </summary>
    private UINode mNextRewardItemNode;
    /// <summary>
    /// City score id taken from the last enter or move reply; it chooses the coin texture through
    /// UIHelper.GetCityEventOTAPath.
    /// </summary>
    private int mScoreId = 0;
    /// <summary>
    /// Index of the walking segment, kept in 0 to 4. MoveScene increments it and wraps 5 back to 0;
    /// StopAnimation resets it.
    /// </summary>
    private int mCurrentPos = 0;
    /// <summary>
    /// Number of drop-item animations still running. Each OnItemAniFinish callback lowers it, and
    /// the one that brings it to 0 or below calls ActionFinished.
    /// </summary>
    private int allDropItems = 0;


    /// <summary>
    /// Ambient sound and music names from the last enter reply. OnSceneStart plays them, or stops
    /// the channel when a name is empty.
    /// </summary>
    private string mCurrentSceneSound = string.Empty;
    private string mCurrentSceneMusic = string.Empty;
    /// <summary>
    /// Controller of the loaded explore scene, set in OnSceneStart. When it is null, MoveScene
    /// skips the walk and finishes the action at once.
    /// </summary>
    private SceneController mSC;
    /// <summary>
    /// Length of one walking segment, as a fraction of the "walking" animation. With 0.2, five
    /// segments cover 0.0 to 1.0, which matches the wrap at 5 in MoveScene.
    /// </summary>
    private float mStep = 0.2f;

    /// <summary>
    /// Battle id and card id taken from "limitedBoss[0]" when a level cannot be advanced.
    /// OnLimitBattle and the boss appear effect use them.
    /// </summary>
    private int mBossId = 0;
    /// <summary>
    /// Exp and gold waiting for their fly-in animations to end. Each finish callback clears its own
    /// value, so the callback that finishes second sees the other at 0 and calls ActionFinished.
    /// </summary>
    private int mGetExp = 0;
    private int mGetGold = 0;
    private int mLimitBattleId = 0;
    private bool mBossBattleNotLoadScane = false;
    /// <summary>
    /// When set, the next LoadSceneByData unloads the current scene instead of loading a new one,
    /// and then clears the flag. OnQuestEnter sets it just before starting a boss battle that was
    /// not chosen from the menu.
    /// </summary>
    private int mCurretntScore = 0;

    /// <summary>
    /// Id of the area being explored. It is sent with each move request and with the re-enter
    /// request after a battle.
    /// </summary>
    private string mCurrentExploreLevel;

    /// <summary>
    /// Initial move data with progress 100 and canAdvance true. Initialize seeds the questMove and
    /// questCard stores with it, and OnQuestEnter puts it back into questMove when leaving city
    /// mode.
    /// </summary>
    public const string QuestMove_InitData = "{'id': '0_0_0','progress': 100,'canAdvance': true,'hasNext': true,'nextId': '','card': [null]}";

    private static Dictionary<string, int> jv;
    /// <summary>
    /// EN: initialize.
    /// JP: 初期化。
    /// </summary>
    public override void Initialize()
    {
        // Stores are created here so data links made in OnEnter and the net handlers find them.
        // questMove and questCard start from QuestMove_InitData; cityEventNextReward starts empty
        // until a move reply carries "nextReward".
        CreateDataStoreJson(DataStore_QuestMove);
        CreateDataStoreJson(DataStore_QuestEnter);
        CreateDataStoreJson(DataStore_CityEvent);
        CreateDataStoreJson(DataStore_DropItemBak);

        JToken data = JSON.ParseObject(QuestMove_InitData) as JToken;

        GetDataStore(DataStore_QuestMove).SetValue(string.Empty, data);

        CreateDataStoreJson(DataStore_QuestCard);
        GetDataStore(DataStore_QuestCard).SetValue(string.Empty, data);

        CreateDataStoreJson(DataStore_CityEventNextReward);
    }

    /// <summary>
    /// EN: dispose.
    /// JP: 処理を中止する。
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// EN: enter state.
    /// JP: ステートに入る。
    /// </summary>
    protected override void OnEnter(object data)
    {
        // Screen nodes are looked up by name. GetUINode results are used without null checks, so
        // each name must exist in the screen layout.
        UIScreen screen = CreateScreen(id);

        QuestEventMgr.Instance.ClearCommandList();
        // The event manager calls back into this state, for example MoveGoldExp and MoveScene. The
        // command list is cleared first so commands from a previous visit do not run against this
        // screen.
        QuestEventMgr.Instance.contex = this;
        // The enter handlers pass the area id as the state argument, so data is expected to be
        // non-null here.
        mCurrentExploreLevel = data.ToString();
        // SetMenu3 returns early when isShow or isMyInTop is false, and then it does not touch
        // showMenu.
        SetMenu3();
        mReceiveQuestMoveMsg = true;
        UINode node = screen.GetUINode("goldNum");

        UIGeneralNodeLink.Link(node, "playerinfo", "gold", null);

        node = screen.GetUINode("infoPanel");
        mInfoDataLink = QuestInfoPanelDataLink.Link(node, "playerinfo", string.Empty);

        node = screen.GetUINode("ql_explore_panel");
        QuestExploreDataLink datalink = QuestExploreDataLink.Link(node, DataStore_QuestMove, string.Empty);
        mNormalLevelNode = node;

        node = screen.GetUINode("ql_exploer_progress");
        UIGeneralNodeLink.Link(node, DataStore_QuestEnter, "progress", null);
        mProgressLabel = screen.GetUINode("ql_exploer_progtext") as UILabel;

        node = screen.GetUINode("exploer_cards_root");
        // The card list starts bound to questEnter; OnQuestMove and OnShowCardFinish rebind the
        // node to questMove.
        mLeftItemDataLink = CommonItemListDataLink.Link(node, DataStore_QuestEnter, "card", false);
        mLeftCardNode = node;

        mExpDestNode = screen.GetUINode("qe_exp_dest");
        mGoldDestNode = screen.GetUINode("qe_gold_dest");

        mGoldMoveNode = screen.GetUINode("qe_get_gold") as UIPanel;
        mExpMoveNOde = screen.GetUINode("qe_get_exp") as UIPanel;

        mApPanel = screen.GetUINode("qe_drop_ap") as UIPanel;
        mBpPanel = screen.GetUINode("qe_drop_bp") as UIPanel;
        mGuildGoldPanel = screen.GetUINode("qe_drop_guildgold") as UIPanel;

        mAPNum = screen.GetUINode("qe_drop_ap_label") as UILabel;
        mBPNum = screen.GetUINode("qe_drop_bp_label") as UILabel;
        mGuildGoldNum = screen.GetUINode("qe_drop_guildgold_label") as UILabel;

        mDropPanel = screen.GetUINode("qe_drop_panel");

        mDropItemRoot = screen.GetUINode("qe_drop_itemroot");
        mDropItem1 = screen.GetUINode("qe_drop_item1");
        // UpdateTree is called on each slot before ShowDropItems binds and animates it.
        mDropItem1.UpdateTree();
        mDropItem2 = screen.GetUINode("qe_drop_item2");
        mDropItem2.UpdateTree();
        mDropItem3 = screen.GetUINode("qe_drop_item3");
        mDropItem3.UpdateTree();

        mMessageShower = screen.GetUINode("qe_message_panel");
        mMessageText = screen.GetUINode("qe_message_text") as UILabel;

        node = screen.GetUINode("APProgress");
        UIEventListener lis = UIEventListener.Get(node.gameObject);
        lis.onClick = QuestEventMgr.Instance.OnClickAp;
        node = screen.GetUINode("BPProgress");
        lis = UIEventListener.Get(node.gameObject);
        lis.onClick = QuestEventMgr.Instance.OnClickBp;

        // city event
        mCityCoin1 = screen.GetUINode("cityevent_restexture") as UITexture;
        mCityCoin2 = screen.GetUINode("cityevent_restexture2") as UITexture;
        mCityEventNode = screen.GetUINode("cityevent_root");
        mCityMoveCoinPanel = screen.GetUINode("citycoinPanel");
        mMoveCityCoin = screen.GetUINode("coinTexture") as UITexture;
        mMoveCoinText = screen.GetUINode("coin_labels") as UILabel;
        mScoreText = screen.GetUINode("cityevent_number") as UILabel;
        mRankText = screen.GetUINode("cityevent_rankValue") as UILabel;
        mNextScoreText = screen.GetUINode("cityevent_nextNumber") as UILabel;
        mNextRewardItemNode = screen.GetUINode("cityevent_needItem");

        // The coin panel's animation raises a named event when it ends; OnMoveCoinEnd acts only on
        // "movecoinend".
        UIEventListener.Get(mCityMoveCoinPanel.gameObject).onAnimationEnd = OnMoveCoinEnd;
        // mExecuteMode was set by OnQuestEnter or OnCityEventEnter before they called GotoState,
        // so the right panel is chosen here. Scores come from the cityeventArea store's
        // "extraCityDetails" when it exists.
        if (mExecuteMode == ExcuteMode.EM_CITY)
        {
            mCityEventNode.gameObject.SetActive(true);
            mNormalLevelNode.gameObject.SetActive(false);
            JToken data2 = GetDataStore("cityeventArea").GetValue("extraCityDetails") as JToken;
            if (data2 != null)
            {
                mScoreText.text = data2.Value<string>("score");
                mNextScoreText.text = data2.Value<string>("nextRewardScore");
                mRankText.text = data2.Value<string>("rank");
            }
            mCityCoin1.SetOTAData(UIHelper.GetCityEventOTAPath(mScoreId), string.Empty);
            mCityCoin2.SetOTAData(UIHelper.GetCityEventOTAPath(mScoreId), string.Empty);
        }
        else
        {
            mCityEventNode.gameObject.SetActive(false);
            mNormalLevelNode.gameObject.SetActive(true);
        }
        // Hooks the gold and exp finish callbacks, so each fly-in reports completion.
        InitAnimation();

        PushScreen(screen, 10);
        GameState.ActiveState("ChatDialoge");
    }

    /// <summary>
    /// EN: leave state.
    /// JP: 退出する。
    /// </summary>
    protected override void OnLeave()
    {
        // Teardown order: drop pending commands, unload the explore scene, pop the screen, hide
        // menu and chat, then clear the scene names so the next visit loads its scene again.
        QuestEventMgr.Instance.ClearCommandList();
        UnloadScene(mExploreScene);
        PopScreen(10);
        CloseMenu();
        mCurrentLoadScene = string.Empty;
        mExploreScene = string.Empty;

        SoundHelper.PlayDefaultBG();
    }

    protected override void OnShow()
    {
        // Each time the screen shows, the shared Background is hidden and chat is shown; OnPaused
        // hides menu and chat while another state covers this one.
        GameState.DisableState("Background");
        GameState.ActiveState("ChatDialoge");
    }

    protected override void OnPaused()
    {
        GameState.DisableState("menu");
        GameState.DisableState("ChatDialoge");
    }

    /// <summary>
    /// EN: Command has been finished and awakes.
    /// JP: コマンドが完了し、起こしました。
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        // Only the states in this list take part in the command cycle. Returning from any other
        // state just shows the current menu again.
        if (prevID == "Versus" ||
            prevID == "Battle" ||
            prevID == "levelup" ||
            prevID == "questdialog" ||
            prevID == "cardreward" ||
            prevID == "PVEResult" ||
            prevID == "PVPResult" ||
            prevID == "bosslist"
        )
        {
            // mReturnQuestMain is set for non-zero questType boss battles and by the city-event
            // timeout dialog. When set, it sends the player to questmain instead of resuming
            // exploration, and it is cleared first so this happens only once.
            if (!mReturnQuestMain)
            {
                // Returning from a battle or a result screen completes the battle command and asks
                // the server for fresh area data. Returning from bosslist only asks for the fresh
                // data.
                if (prevID == "Versus" || prevID == "Battle" || prevID == "PVEResult" || prevID == "PVPResult")
                {
                    QuestEventMgr.Instance.ActionFinished();
                    OnBattleFinished();
                }
                if (prevID == "bosslist")
                {
                    OnBattleFinished();
                }
                // With no commands left, the menu comes back. Otherwise the queue is started
                // again, but only if no command is already running.
                if (!QuestEventMgr.Instance.HasCommand())
                {
                    ShowCurrentMenu();
                }
                else
				{
                    if (QuestEventMgr.Instance.HasNoRunCommand())
                    {
                        QuestEventMgr.Instance.TryRun();
                    }
                }
            }
            else
			{
                mReturnQuestMain = false;
                GameState.GotoState("questmain", "fromQuestExplore");
            }
        }
        else
		{
            ShowCurrentMenu();
        }

        // Fly-in panels are hidden here, so an animation cut off by a state change does not stay
        // on screen.
        mExpMoveNOde.gameObject.SetActive(false);
        mGoldMoveNode.gameObject.SetActive(false);
    }

    /// <summary>
    /// EN: update.
    /// JP: アップデートする。
    /// </summary>
    public override void OnUpdate()
    {

    }

    /// <summary>
    /// EN: process net event.
    /// JP: NETのイベントを処理する。
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        // Routes replies by request id. Both move ids go through OnQuestMove, which uses
        // "extraCityEventMove" to tell them apart. Returns true when the reply is handled here and
        // false for any other id.
        switch (id)
        {
            case DataStore_QuestMove:
            case "cityEventMove":
                return OnQuestMove(data);
            case DataStore_QuestEnter:
                return OnQuestEnter(data);
            case "cityEventEnterArea":
                return OnCityEventEnter(data);
        }

        return false;
    }

    /// <summary>
    /// EN: question move message.
    /// JP: クエスト移動のメッセージ。
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool OnQuestMove(JToken data)
    {
        // A null reply, or a reply that arrives while the screen is hidden, is marked as handled
        // and ignored.
        if (data == null || !isShow)
        {
            return true;
        }
        mReceiveQuestMoveMsg = true;
        GetDataStore(DataStore_QuestMove).SetValue(string.Empty, data);

        int progress = data.Value<int>("progress");
        // A fully explored area (progress 100) gets the menu with next level. Any other value gets
        // the explore-only menu.
        if (progress == 100)
        {
            SetMenu();
        }
        else if (progress != 100)
        {
            SetMenu3();
        }

        int exp = data.Value<int>("exp");
        int gold = data.Value<int>("gold");

        // Gold is taken off the player first and added back by OnGoldMoveAniFinish, so the counter
        // rises when the coin lands. Example: 500 held and 120 earned stores 380, then 500 after
        // the animation. With only 50 held, the amount is capped at 50 and 0 is stored.
        int g = PlayerInfoUtil.gold;

        if (g - gold < 0)
        {
            gold = g;
            GetDataStore("playerinfo").SetValue("gold", 0.ToString());
        }
        else
        {
            GetDataStore("playerinfo").SetValue("gold", (g - gold).ToString());
        }

        QuestEventMgr.Instance.PushCommandMoveGoldAndExp(exp, gold);

        JToken cityEventData = null;
        int rank = -1;
        int nextRewardScore = -1;
        // A city event move carries "extraCityEventMove". It updates mScoreId and, when
        // "nextReward" is present, copies the block into its own store and links the reward item
        // node to it.
        if (data.SelectToken("extraCityEventMove") != null)
        {
            cityEventData = data.SelectToken("extraCityEventMove");
            mScoreId = cityEventData.Value<int>("scoreId");
            rank = cityEventData.Value<int>("rank");
            nextRewardScore = cityEventData.Value<int>("nextRewardScore");
            if (cityEventData.SelectToken("nextReward") != null)
            {
                GetDataStore(DataStore_CityEventNextReward).SetValue(string.Empty, cityEventData);
                CommonItemDataLink.Link(mNextRewardItemNode, DataStore_CityEventNextReward, "nextReward[0]", false);
            }
        }

        // Events from the reply are queued after the gold/exp command, so they run after the
        // fly-in.
        if (isShow)
        {
            JToken events = data.SelectToken("events");
            if (events != null)
            {
                bool isInGuild = data.Value<bool>("inGuild");
                QuestEventMgr.Instance.ParseAction(events, this, true, isInGuild);
            }
        }

        if (isShow)
        {
            if (cityEventData != null)
            {
                // The bonus is queued as a coin command, and the score label shows the score
                // without the bonus. Example: score 1500 with 200 bonus shows 1300, and the coin
                // animation adds 200 to reach 1500. Rank and next score change only when positive,
                // because -1 means absent.
                int additionalScore = cityEventData.Value<int>("additionalScore");
                if (additionalScore > 0)
                {
                    QuestEventMgr.Instance.PushCityEventCoin(additionalScore, mScoreId);
                }
                if (cityEventData.SelectToken("score") != null)
                {
                    int score = cityEventData.Value<int>("score");
                    if (additionalScore > 0)
                    {
                        score -= additionalScore;
                    }
                    mScoreText.text = score.ToString();
                }
                if (rank > 0)
                {
                    mRankText.text = rank.ToString();
                }
                if (nextRewardScore > 0)
                {
                    mNextScoreText.text = nextRewardScore.ToString();
                }
                JToken achievement = cityEventData.SelectToken("achievement");
                if (achievement != null)
                {
                    QuestEventMgr.Instance.PushCityEventNextReward(achievement);
                }
            }
        }

        // Moves the card list onto the questMove data the first time a move reply arrives after
        // entering.
        if (mLeftItemDataLink == null || mLeftItemDataLink.dataStoreID != DataStore_QuestMove)
        {
            CommonItemListDataLink.Link(mLeftCardNode, DataStore_QuestMove, "card", false);
        }

        return true;
    }

    private bool OnQuestEnter(JToken data)
    {
        // Leaving city mode puts the initial data back into the move store, so city move data does
        // not reach the level panel.
        if (mExecuteMode == ExcuteMode.EM_CITY)
        {
            JToken questdata = JSON.ParseObject(QuestMove_InitData) as JToken;
            GetDataStore(DataStore_QuestMove).SetValue(string.Empty, questdata);
        }

        mExecuteMode = ExcuteMode.EM_LEVEL;

        // When the state is not on screen, this reply is the entry point. The state switch uses
        // QuestMainState.currentExploreLevel when set, otherwise the reply's "id", and the rest of
        // the reply is still processed.
        if (!isShow)
        {
            if (QuestMainState.currentExploreLevel == null)
            {
                if (data.SelectToken("id") != null)
                {
                    GameState.GotoState(StateName, data.Value<string>("id"));
                }
                else
                {
                    FC.Debug.LogError("OnQuestEnter not valid server data id is null!!");
                }
            }
            else
            {
                GameState.GotoState(StateName, QuestMainState.currentExploreLevel);
            }
        }

        GetDataStore(DataStore_QuestEnter).SetValue(string.Empty, data);
        if (data.SelectToken("costAP") != null)
        {
            QuestMainState.mCurrentLevelCost = data.Value<int>("costAP");
        }
        bool notmove = false;
        // A level that cannot be advanced has a limited boss. questType 0 offers the battle
        // through SetMenu2 and stays here. Any other type starts the boss battle at once, marks
        // the return to questmain, and makes the next LoadSceneByData unload the scene.
        if (!data.Value<bool>("canAdvance"))
        {
            int questType = data.Value<int>("questType");
            JToken bossData = data.SelectToken("limitedBoss");
            if (bossData != null)
                mLimitBattleId = bossData[0].Value<int>("battleId");
            if (bossData != null)
                mBossId = bossData[0].Value<int>("cardId");
            if (questType == 0)
            {
                SetMenu2();
                notmove = true;
                mReturnQuestMain = false;
            }
            else
			{
                mReturnQuestMain = true;
                mBossBattleNotLoadScane = true;
                BossAppearEffectState.BattlePVE(mLimitBattleId, mBossId, BattleSceneType.LevelBossScene, BossBattleMsgType.NormalBossMsg, "quest.bossappear.level");
            }
        }

        // Records the level in PlayerPrefs so SetMenu can tell whether the next level was visited
        // before.
        string id = data.Value<string>("id");
        if (!string.IsNullOrEmpty(id))
        {
            mCurrentExploreLevel = id;
            SaveLevelAlreadyIn(id);
        }

        // Progress is read as a string here, so the menu choice compares it with "100". notmove
        // stops a second menu change after SetMenu2 has already run.
        string progress = data.Value<string>("progress");
        DataStore ds = GetDataStore(DataStore_QuestMove);
        if (!string.IsNullOrEmpty(id))
        {
            if (mProgressLabel != null)
            {
                mProgressLabel.text = progress + "%";
            }

            if (!notmove)
            {
                if (progress == "100")
                {
                    SetMenu();
                    notmove = true;
                }
                else if (progress != "100")
                {
                    SetMenu3();
                    notmove = true;
                }
            }

            // Copies progress, id, hasNext and nextId into the move store, which OnNextLevel2
            // reads first. Empty hasNext or nextId values leave the stored ones unchanged.
            ds.SetValue("progress", progress);
            ds.SetValue("id", id);
        }
        progress = data.Value<string>("hasNext");
        if (!string.IsNullOrEmpty(progress))
        {
            ds.SetValue("hasNext", progress);
        }
        progress = data.Value<string>("nextId");
        if (!string.IsNullOrEmpty(progress))
        {
            ds.SetValue("nextId", progress);
        }

        CommonItemListDataLink.Link(mLeftCardNode, DataStore_QuestEnter, "card", false);

        // Scene loading runs before the sound names below are read. OnSceneStart only fires after
        // loading, so it still picks up the new names.
        LoadSceneByData(data);

        if (data.SelectToken("QuestSoundName") != null)
        {
            mCurrentSceneSound = data.Value<string>("QuestSoundName");
        }
        if (data.SelectToken("QuestMusicName") != null)
        {
            mCurrentSceneMusic = data.Value<string>("QuestMusicName");
        }

        // Events are parsed in a coroutine after a half-second delay, not during this handler.
        Coroutines.Run(ParseQuestEnterAction(data));
        return true;
    }

    /// <summary>
    /// Waits 0.5 s, then queues the reply's events through QuestEventMgr with the "inGuild" flag.
    /// </summary>
    private IEnumerator ParseQuestEnterAction(JToken data)
    {
        yield return new WaitForSeconds(0.5f);
        JToken events = data.SelectToken("events");
        bool isInGuild = data.Value<bool>("inGuild");
        if (events != null)
        {
            QuestEventMgr.Instance.ParseAction(events, this, true, isInGuild);
        }
        yield return 1;
    }

    /// <summary>
    /// EN: Event Enter.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool OnCityEventEnter(JToken data)
    {
        // Switches to city mode before any state switch, so OnEnter shows the city panel and the
        // menus build city items.
        mExecuteMode = ExcuteMode.EM_CITY;
        if (data.SelectToken("QuestSoundName") != null)
        {
            mCurrentSceneSound = data.Value<string>("QuestSoundName");
        }
        if (data.SelectToken("QuestMusicName") != null)
        {
            mCurrentSceneMusic = data.Value<string>("QuestMusicName");
        }
        GetDataStore(DataStore_CityEvent).SetValue(string.Empty, data);
        if (data.SelectToken("extraCityEventData") != null)
        {
            JToken extraData = data.SelectToken("extraCityEventData");
            mScoreId = extraData.Value<int>("scoreId");
        }
        // The scene loads before a possible GotoState. The reward item link is made only when
        // entering from outside, while the screen is not yet shown.
        LoadSceneByData(data);
        if (!isShow)
        {
            if (data.SelectToken("id") != null)
            {
                GameState.GotoState(StateName, data.Value<string>("id"));
            }
            else
			{
                FC.Debug.LogError("OnCityEventEnter not valid server data id is null!!");
            }

            CommonItemDataLink.Link(mNextRewardItemNode, DataStore_CityEvent, "extraCityEventData.nextReward[0]", false);
        }

        return true;
    }

    /// <summary>
    /// EN: Load Scene.
    /// JP: シーンをロードする。
    /// </summary>
    /// <param name="data"></param>
    private void LoadSceneByData(JToken data)
    {
        // Replies without "res" leave the scene alone. An empty "res" is logged. When
        // mBossBattleNotLoadScane is set, the loaded scene is unloaded and the controller dropped
        // instead, so MoveScene finishes at once until a scene loads again.
        if (data.SelectToken("res") != null)
        {
            string sceneres = data.Value<string>("res");
            if (!string.IsNullOrEmpty(sceneres))
            {
                mExploreScene = sceneres;
                if (mCurrentLoadScene != mExploreScene && !mBossBattleNotLoadScane)
                {
                    LoadExploerScene();
                }
                if (mBossBattleNotLoadScane)
                {
                    UnloadScene(mCurrentLoadScene);
                    mCurrentLoadScene = string.Empty;
                    mSC = null;
                    mBossBattleNotLoadScane = false;
                }
            }
            else
			{
                FC.Debug.LogError("Scene Enter not valid Res ");
            }
        }
    }

    /// <summary>
    /// Keeps visited level ids in PlayerPrefs "LevelsAlreadyIn" as one string, each id prefixed
    /// with "|", for example "|1_2_3|1_2_4". Ids already present are not appended again.
    /// </summary>
    private void SaveLevelAlreadyIn(string id)
    {
        if (IsLevelAlreadyIn(id))
            return;

        string temp = PlayerPrefs.GetString("LevelsAlreadyIn", string.Empty);
        temp = temp + "|" + id;
        PlayerPrefs.SetString("LevelsAlreadyIn", temp);
    }

    /// <summary>
    /// Splits the stored string on '|' and looks for an exact match; a leading separator only adds
    /// an empty entry.
    /// </summary>
    private bool IsLevelAlreadyIn(string id)
    {
        string temp = PlayerPrefs.GetString("LevelsAlreadyIn", string.Empty);
        string[] array = temp.Split('|');
        foreach (string str in array)
        {
            if (str == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Menu for a fully explored area (showMenu 1). Nothing shows while commands are queued, but
    /// showMenu is still set so ShowCurrentMenu can rebuild it later. In level mode, the next-level
    /// item's last flag is true when the next level has not been entered before; city mode adds a
    /// boss item when a city boss exists.
    /// </summary>
    private void SetMenu()
    {
        if (!isShow || !isMyInTop())
            return;
        if (!QuestEventMgr.Instance.HasCommand())
        {
            GameState.DisableState("Background");
            GameState.DisableState("menu");
            GameStateMenu.MenuData transData = new GameStateMenu.MenuData();
            if (mExecuteMode == ExcuteMode.EM_LEVEL)
            {
                string nextid = GetDataStore(DataStore_QuestEnter).GetValue<string>("nextId");
                bool alreadyIn = !IsLevelAlreadyIn(nextid);
                transData.AddMenuItem("nextlevel", "sidebar.quest.next", null, OnNextLevel2, false, alreadyIn);

                transData.AddMenuItem("move", "sidebar.quest.go", null, OnExploer2, false, false);

                transData.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome2, false, false);

                transData.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick2, false, false);
            }
            else
			{
                if (BossListState.hasCityBoss)
                {
                    transData.AddMenuItem("boss", "sidebar.quest.boss", null, OnClickBossList, false, false);
                }
                transData.AddMenuItem("move", "sidebar.quest.go", null, OnCityEventExplore, false, false);

                transData.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome2, false, false);

                transData.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick2, false, false);
            }
            transData.bShowBuyGems = true;
            GameState.ActiveState("menu", transData);
        }

        showMenu = 1;
    }

    /// <summary>
    /// Menu for a level blocked by a limited boss (showMenu 2): battle, home and back. It is built
    /// only while the screen is on top and no commands are queued.
    /// </summary>
    private void SetMenu2()
    {
        if (!isShow || !isMyInTop())
            return;
        if (!QuestEventMgr.Instance.HasCommand())
        {
            GameState.DisableState("Background");
            GameState.DisableState("menu");
            GameStateMenu.MenuData transData = new GameStateMenu.MenuData();

            transData.AddMenuItem("battle", "sidebar.boss.battle", null, OnLimitBattle, false, false);

            transData.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome2, false, false);

            transData.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick2, false, false);

            transData.bShowBuyGems = true;
            GameState.ActiveState("menu", transData);
        }
        showMenu = 2;
    }

    /// <summary>
    /// Menu while the area is not yet complete (showMenu 3). It matches SetMenu except that level
    /// mode has no next-level item and its move item passes true as the last flag.
    /// </summary>
    private void SetMenu3()
    {
        if (!isShow || !isMyInTop())
            return;
        if (!QuestEventMgr.Instance.HasCommand())
        {
            GameState.DisableState("Background");
            GameState.DisableState("menu");
            GameStateMenu.MenuData transData = new GameStateMenu.MenuData();

            if (mExecuteMode == ExcuteMode.EM_LEVEL)
            {
                transData.AddMenuItem("move", "sidebar.quest.go", null, OnExploer2, false, true);

                transData.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome2, false, false);

                transData.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick2, false, false);
            }
            else
			{
                if (BossListState.hasCityBoss)
                {
                    transData.AddMenuItem("boss", "sidebar.quest.boss", null, OnClickBossList, false, false);
                }
                transData.AddMenuItem("move", "sidebar.quest.go", null, OnCityEventExplore, false, false);

                transData.AddMenuItem("home", "sidebar.quest.home", null, OnReturnHome2, false, false);

                transData.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick2, false, false);
            }
            transData.bShowBuyGems = true;
            GameState.ActiveState("menu", transData);
        }
        showMenu = 3;
    }

    /// <summary>
    /// Menu with no items, shown while a move is in progress so the side bar cannot start another
    /// action. It does not change showMenu.
    /// </summary>
    private void SetMenu0()
    {
        if (!isShow || !isMyInTop())
            return;
        GameState.DisableState("Background");
        GameState.DisableState("menu");
        GameStateMenu.MenuData transData = new GameStateMenu.MenuData();
        transData.bShowBuyGems = true;
        GameState.ActiveState("menu", transData);
    }

    /// <summary>
    /// Rebuilds the menu recorded in showMenu. With 0, set by CloseMenu, nothing is shown;
    /// Background is hidden even when the screen is not on top.
    /// </summary>
    private void ShowCurrentMenu()
    {
        GameState.DisableState("Background");
        if (!isShow || !isMyInTop())
            return;
        switch (showMenu)
        {
            case 1:
                SetMenu();
                break;
            case 2:
                SetMenu2();
                break;
            case 3:
                SetMenu3();
                break;
        }
    }

    private void CloseMenu()
    {
        GameState.DisableState("menu");
        GameState.DisableState("ChatDialoge");
        showMenu = 0;
    }

    /// <summary>
    /// The move costs the AP in QuestMainState.mCurrentLevelCost; with less real-time AP the AP
    /// dialog opens instead. In the offline tutorial no request is sent, and each of the first five
    /// moves emits one tutorial message; later moves emit none.
    /// </summary>
    private void OnExploer2(GameStateMenu.MenuDataItem obj)
    {
        if (PlayerInfoUtil.curRealTimeAP < QuestMainState.mCurrentLevelCost)
        {
            QuestEventMgr.Instance.ShowUseAp();
            return;
        }
        if (!string.IsNullOrEmpty(mCurrentExploreLevel))
        {

            if (GameStateFTE.IsOfflineFte)
            {
                QuestEventMgr.Instance.PushSceneMoveCommand();
                SetMenu0();
                mInfoDataLink.enabled = false;

                GameStateFTE.MoveCount++;
                switch (GameStateFTE.MoveCount)
                {
                    case 1:
                        GameStateFTE.EmitFTEMsgs(1, 70);
                        break;
                    case 2:
                        GameStateFTE.EmitFTEMsgs(1, 80);
                        break;
                    case 3:

                        GameStateFTE.EmitFTEMsgs(1, 90);
                        break;
                    case 4:
                        GameStateFTE.EmitFTEMsgs(1, 100);
                        break;
                    case 5:
                        GameStateFTE.EmitFTEMsgs(1, 110);
                        break;
                }

            }
            else
            {
                // Online path: send the move request, queue the walk at once so it plays while the
                // reply is pending, and clear mReceiveQuestMoveMsg until OnQuestMove runs.
                FC.Net.Request ns = GetRequest(DataStore_QuestMove);
                ns.AddData("id", mCurrentExploreLevel);
                SendRequest(ns);

                QuestEventMgr.Instance.PushSceneMoveCommand();
                SetMenu0();

                mInfoDataLink.enabled = false;
                mReceiveQuestMoveMsg = false;
            }
        }
    }

    private void OnNextLevel2(GameStateMenu.MenuDataItem obj)
    {
        // nextId and hasNext come from the move store when present there, otherwise from the enter
        // store. The request goes out only when hasNext reads as "true" in any case and nextId is
        // not empty. Exceptions are logged and swallowed.
        try
        {
            DataStore ds = GetDataStore(DataStore_QuestMove);
            if (ds == null)
            {
                return;
            }
            string nextId = null;

            var v = ds.GetValue("nextId") as JToken;
            if (v != null)
            {
                nextId = ds.GetValue("nextId").ToString();
            }
            else
            {
                nextId = GetDataStore(DataStore_QuestEnter).GetValue("nextId").ToString();
            }
            string hasnext = null;
            v = ds.GetValue("hasNext") as JToken;
            if (v != null)
            {
                hasnext = ds.GetValue("hasNext").ToString();
            }
            else
            {
                hasnext = GetDataStore(DataStore_QuestEnter).GetValue("hasNext").ToString();
            }

            if (hasnext.ToLower() == "true" && !string.IsNullOrEmpty(nextId))
            {
                FC.Net.Request ns = GetRequest(DataStore_QuestEnter);
                ns.AddData("id", nextId);
                SendRequest(ns);
            }
        }
        catch (Exception e)
        {
            FC.Debug.LogError("next stage exception message is " + e.Message + " stack is " + e.StackTrace);
        }
    }

    /// <summary>
    /// The walking animation is stopped before leaving, so no walk callback runs against the next
    /// state.
    /// </summary>
    private void OnReturnHome2(GameStateMenu.MenuDataItem obj)
    {
        StopAnimation();
        GameState.GotoState("chrome");
    }

    /// <summary>
    /// The questmain argument tells it whether the return comes from a normal level or from a city
    /// event area.
    /// </summary>
    private void OnReturnClick2(GameStateMenu.MenuDataItem obj)
    {
        StopAnimation();
        if (mExecuteMode == ExcuteMode.EM_LEVEL)
        {
            GameState.GotoState("questmain", "fromQuestExplore");
        }
        else
		{
            GameState.GotoState("questmain", "fromCityEventExplore");
        }
    }

    /// <summary>
    /// City move: the same AP check as OnExploer2, then no action once the city event has ended;
    /// otherwise it sends "cityEventMove" and starts the walk.
    /// </summary>
    private void OnCityEventExplore(GameStateMenu.MenuDataItem obj)
    {
        if (PlayerInfoUtil.curRealTimeAP < QuestMainState.mCurrentLevelCost)
        {
            QuestEventMgr.Instance.ShowUseAp();
            return;
        }
        if (CityEventHide())
            return;
        Request ns = GetRequest("cityEventMove");
        ns.AddData("id", mCurrentExploreLevel);
        SendRequest(ns);

        QuestEventMgr.Instance.PushSceneMoveCommand();
        SetMenu0();

        mInfoDataLink.enabled = false;
        mReceiveQuestMoveMsg = false;
    }

    /// <summary>
    /// Returns true and opens an OK dialog when the city event is over; callers then stop. The
    /// dialog's callback sets mReturnQuestMain.
    /// </summary>
    private bool CityEventHide()
    {
        if (QuestCiytItemListDataLink.IsCityEnd())
        {
            string Message = StringUtil.GetString("common.cityevent.timeout");
            ConfirmDialogeData Data = new ConfirmDialogeData(Message, string.Empty, ConfirmDialogeData.ButtonFlag.OK, ReturnCallBack, false);
            Facade.Instance.stateManager.PushState("confirmDialoge", Data);
            return true;
        }
        return false;
    }

    private void ReturnCallBack(bool ok)
    {
        mReturnQuestMain = true;
    }

    private void OnClickBossList(GameStateMenu.MenuDataItem obj)
    {
        if (CityEventHide())
            return;
        GameState.PushState("bosslist", "cityEvent");
    }

    /// <summary>
    /// EN: Battle after boss message.
    /// JP: メッセージの後ボスはバトル。
    /// </summary>
    /// <param name="obj"></param>
    private void OnLimitBattle(GameStateMenu.MenuDataItem obj)
    {
        // Starts the versus screen for the limited boss stored by OnQuestEnter; on return,
        // OnContinued completes the battle command and asks for the area again.
        GameStateVersus.BattleVersusPVE(mLimitBattleId, BattleSceneType.CommonBossScene, "bossBattle");
    }

    /// <summary>
    /// Stops any walk, unloads the previous scene, and starts an asynchronous load whose controller
    /// arrives in OnSceneStart. mCurrentLoadScene is updated before loading finishes.
    /// </summary>
    private void LoadExploerScene()
    {
        if (!string.IsNullOrEmpty(mExploreScene))
        {
            StopAnimation();
            if (!string.IsNullOrEmpty(mCurrentLoadScene))
            {
                UnloadScene(mCurrentLoadScene);
            }
            Coroutines.Run(LoadScene(mExploreScene, OnSceneStart));
            mCurrentLoadScene = mExploreScene;
        }
    }

    /// <summary>
    /// Keeps the controller for the walk animations and applies the sound names from the last enter
    /// reply.
    /// </summary>
    private void OnSceneStart(SceneController sc)
    {
        mSC = sc;
        if (!string.IsNullOrEmpty(mCurrentSceneSound))
        {
            SoundHelper.PlayAMB(mCurrentSceneSound);
        }
        else
        {
            SoundHelper.StopAMB();
        }
        if (!string.IsNullOrEmpty(mCurrentSceneMusic))
        {
            SoundHelper.PlayBG(mCurrentSceneMusic, true, 1);
        }
        else
        {
            SoundHelper.StopBG();
        }
    }

    /// <summary>
    /// Removes the walking animation from the scene and resets the segment index, so the next walk
    /// starts from the beginning.
    /// </summary>
    private void StopAnimation()
    {
        if (mSC != null)
        {
            mSC.RemoveAnimation("walking");
            Coroutines.Stop(mSC.PlayAnimation("walking", GetCurrentAnimationPos(), null, GetAnimationEndPos()));
            Coroutines.Stop(PlayerGachaAnim(mSC));
        }
        mCurrentPos = 0;
    }

    private void PlayAnimation()
    {
        Coroutines.Run(PlayerGachaAnim(mSC));
    }

    /// <summary>
    /// Start and end of the current segment. With mCurrentPos 3 and mStep 0.2, the segment runs
    /// from 0.6 to 0.8.
    /// </summary>
    private float GetCurrentAnimationPos()
    {
        return mCurrentPos * mStep;
    }

    private float GetAnimationEndPos()
    {
        return mCurrentPos * mStep + mStep;
    }

    /// <summary>
    /// Plays the walk sound, waits for the current segment, then calls ActionFinished so the queued
    /// scene-move command completes.
    /// </summary>
    private IEnumerator PlayerGachaAnim(SceneController sc)
    {
        SoundHelper.PlaySFX("SFX/Quest/Explore");
        yield return Coroutines.Run(sc.PlayAnimation("walking", GetCurrentAnimationPos(), null, GetAnimationEndPos()));
        QuestEventMgr.Instance.ActionFinished();
    }

    private void InitAnimation()
    {
        if (mGoldMoveNode != null)
        {
            UIAnimation ani = mGoldMoveNode.GetComponent<UIAnimation>();
            if (ani != null)
            {
                ani.finishFunction = OnGoldMoveAniFinish;
            }
        }
        if (mExpMoveNOde != null)
        {
            UIAnimation ani = mExpMoveNOde.GetComponent<UIAnimation>();
            if (ani != null)
            {
                ani.finishFunction = OnExpMoveAniFinish;
            }
        }
    }

    /// <summary>
    /// Hides the gold panel and adds the held gold back to the player's gold. It calls
    /// ActionFinished only when exp has already finished or was zero.
    /// </summary>
    private void OnGoldMoveAniFinish()
    {
        mGoldMoveNode.gameObject.SetActive(false);
        if (mGetGold > 0)
        {
            if (mGetExp == 0)
            {
                QuestEventMgr.Instance.ActionFinished();
            }
            int g = PlayerInfoUtil.gold;
            GetDataStore("playerinfo").SetValue("gold", (mGetGold + g).ToString());

            mGetGold = 0;

            SoundHelper.PlaySFX("SFX/Quest/Collect/Gold");
        }
    }

    /// <summary>
    /// Same as the gold callback for exp. It also re-enables the info panel link disabled when the
    /// move began, so the panel shows the new exp.
    /// </summary>
    private void OnExpMoveAniFinish()
    {
        mExpMoveNOde.gameObject.SetActive(false);
        if (mGetExp > 0)
        {
            if (mGetGold == 0)
            {
                QuestEventMgr.Instance.ActionFinished();
            }
            int e = PlayerInfoUtil.exp;

            mInfoDataLink.enabled = true;

            mGetExp = 0;

            SoundHelper.PlaySFX("SFX/Quest/Collect/Experience");
        }
    }

    /// <summary>
    /// Shows "+amount" and plays the panel animation, whose end calls OnGoldMoveAniFinish. Without
    /// the node, the action is finished at once so the queue does not stall.
    /// </summary>
    private void StartMoveGold(int goldnum)
    {
        if (mGoldMoveNode != null)
        {
            UILabel label = mGoldMoveNode.GetUINode("gold_labels") as UILabel;
            if (label != null)
            {
                label.text = "+" + goldnum.ToString();
            }
            mGoldMoveNode.gameObject.SetActive(true);
            UIAnimation ani = mGoldMoveNode.GetComponent<UIAnimation>();
            if (ani != null)
            {
                ani.Play(true);
            }
        }
        else
		{
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    private void StartMoveExp(int expnum)
    {
        if (mExpMoveNOde != null)
        {
            UILabel label = mExpMoveNOde.GetUINode("exp_labels") as UILabel;
            if (label != null)
            {
                label.text = "+" + expnum.ToString();
            }
            mExpMoveNOde.gameObject.SetActive(true);
            UIAnimation ani = mExpMoveNOde.GetComponent<UIAnimation>();
            if (ani != null)
            {
                ani.Play(true);
            }
        }
        else
		{
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    /// <summary>
    /// Starts the exp and gold fly-ins for amounts above zero. Both values are stored first, so the
    /// finish callbacks can tell which of them ends last.
    /// </summary>
    public void MoveGoldExp(int exp, int gold)
    {
        mGetGold = gold;
        mGetExp = exp;
        if (exp > 0)
        {
            StartMoveExp(exp);
            SoundHelper.PlaySFX("SFX/Quest/Appear/Experience");
        }
        if (gold > 0)
        {
            StartMoveGold(gold);
            SoundHelper.PlaySFX("SFX/Quest/Appear/Gold");
        }
    }

    /// <summary>
    /// Advances to the next walking segment and plays it; with 5 segments, index 4 wraps to 0.
    /// Without a loaded scene, the command completes at once.
    /// </summary>
    public void MoveScene()
    {
        if (mSC != null)
        {
            mCurrentPos++;
            if (mCurrentPos >= 5)
            {
                mCurrentPos = 0;
            }
            PlayAnimation();
        }
        else
		{
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    public void OpenCardState(string path)
    {
        GameState.PushState("cardreward", path);
    }

    /// <summary>
    /// When the card list is bound to a store other than questMove, it is rebound to questMove
    /// after the card reward screen closes.
    /// </summary>
    public void OnShowCardFinish()
    {
        if (mLeftItemDataLink != null && mLeftItemDataLink.dataStoreID != DataStore_QuestMove)
        {
            CommonItemListDataLink.Link(mLeftCardNode, DataStore_QuestMove, "card", false);
        }
    }

    public void OpenDialog(string content)
    {
        GameState.PushState("questdialog", content);
    }

    /// <summary>
    /// Shows the drop panel and animates each resource above zero; their finish callbacks call
    /// ReleaseAction. When all three are zero, the drop panel is hidden.
    /// </summary>
    public void ShowRes(int apnum, int bpnum, int guildgold)
    {
        if (apnum > 0 || bpnum > 0 || guildgold > 0)
        {
            if (mDropPanel != null)
            {
                mDropPanel.gameObject.SetActive(true);
            }
            if (mApPanel != null)
            {
                if (apnum > 0)
                {
                    mApPanel.gameObject.SetActive(true);
                    UIAnimation ani = mApPanel.GetComponent<UIAnimation>();
                    if (ani != null)
                    {
                        ani.Play(true);
                        ani.finishFunction = OnApFinish;
                    }
                    mAPNum.text = "+ " + apnum.ToString();

                    SoundHelper.PlaySFX("SFX/Quest/Appear/Stamina");
                }
                else
                {
                    mApPanel.gameObject.SetActive(false);
                }
            }
            if (mBpPanel != null)
            {
                if (bpnum > 0)
                {
                    mBpPanel.gameObject.SetActive(true);
                    UIAnimation ani = mBpPanel.GetComponent<UIAnimation>();
                    if (ani != null)
                    {
                        ani.Play(true);
                        ani.finishFunction = OnBpFinish;
                    }
                    mBPNum.text = "+ " + bpnum.ToString();

                    SoundHelper.PlaySFX("SFX/Quest/Appear/Mana");
                }
                else
                {
                    mBpPanel.gameObject.SetActive(false);
                }
            }
            if (mGuildGoldPanel != null)
            {
                if (guildgold > 0)
                {
                    mGuildGoldPanel.gameObject.SetActive(true);
                    UIAnimation ani = mGuildGoldPanel.GetComponent<UIAnimation>();
                    if (ani != null)
                    {
                        ani.Play(true);
                        ani.finishFunction = OnGuildGoldFinish;
                    }
                    mGuildGoldNum.text = "+ " + guildgold.ToString();

                    SoundHelper.PlaySFX("SFX/Quest/Appear/Mana");
                }
                else
                {
                    mGuildGoldPanel.gameObject.SetActive(false);
                }
            }
        }
        else if (mDropPanel != null)
		{
            mDropPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// EN: Apanim finish action
    /// JP: Apアニメーション返すアクション
    /// </summary>
    private void OnApFinish()
    {
        mApPanel.gameObject.SetActive(false);
        QuestEventMgr.Instance.ReleaseAction();

        SoundHelper.PlaySFX("SFX/Quest/Collect/Stamina");
    }

    /// <summary>
    ///  EN: Bpanim finish action
    ///  JP: Bpアニメーション返すアクション
    /// </summary>
    private void OnBpFinish()
    {
        mBpPanel.gameObject.SetActive(false);
        QuestEventMgr.Instance.ReleaseAction();

        SoundHelper.PlaySFX("SFX/Quest/Collect/Mana");
    }

    /// <summary>
    /// EN: Guild gold anim finish action
    /// JP: ギルドアニメーション返すアクション
    /// </summary>
    private void OnGuildGoldFinish()
    {
        mGuildGoldPanel.gameObject.SetActive(false);
        QuestEventMgr.Instance.ReleaseAction();
    }

    /// <summary>
    /// The drop panel opens when any item path is given. Each slot binds its path against
    /// dropitembak, which CopyForDropItem fills from the move data. Only slots with an animation
    /// count toward allDropItems; on an exception the action is finished so the queue continues.
    /// </summary>
    public void ShowDropItems(string item1, string item2, string item3)
    {
        try
        {
            allDropItems = 0;
            if (!string.IsNullOrEmpty(item1) || !string.IsNullOrEmpty(item2) || !string.IsNullOrEmpty(item3))
            {
                mDropPanel.gameObject.SetActive(true);
            }

            if (!string.IsNullOrEmpty(item1))
            {
                mDropItem1.parent.gameObject.SetActive(true);
                CommonItemDataLink card = CommonItemDataLink.Link(mDropItem1, DataStore_DropItemBak, item1, false);
                card.ShowBg(false);
                UIAnimation ani = mDropItem1.parent.GetComponent<UIAnimation>();
                if (ani != null)
                {
                    ani.enabled = true;
                    ani.Play(true);
                    ani.finishFunction = OnItemAniFinish1;
                    allDropItems++;
                }
            }
            else
            {
                mDropItem1.parent.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(item2))
            {
                mDropItem2.parent.gameObject.SetActive(true);
                CommonItemDataLink card = CommonItemDataLink.Link(mDropItem2, DataStore_DropItemBak, item2, false);
                card.ShowBg(false);

                UIAnimation ani = mDropItem2.parent.GetComponent<UIAnimation>();
                if (ani != null)
                {
                    ani.enabled = true;
                    ani.Play(true);
                    ani.finishFunction = OnItemAniFinish2;
                    allDropItems++;
                }
            }
            else
            {
                mDropItem2.parent.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(item3))
            {
                mDropItem3.parent.gameObject.SetActive(true);
                CommonItemDataLink card = CommonItemDataLink.Link(mDropItem3, DataStore_DropItemBak, item3, false);
                card.ShowBg(false);

                UIAnimation ani = mDropItem3.parent.GetComponent<UIAnimation>();
                if (ani != null)
                {
                    ani.enabled = true;
                    ani.Play(true);
                    ani.finishFunction = OnItemAniFinish3;
                    allDropItems++;
                }
            }
            else
            {
                mDropItem3.parent.gameObject.SetActive(false);
            }
        }
        catch (Exception e)
        {
            QuestEventMgr.Instance.ActionFinished();
            FC.Debug.LogError("ShowDropItems Error Stack is " + e.StackTrace);
        }
    }

    /// <summary>
    /// EN: Item 1 animation finished action.
    /// JP: 項目1のアニメーションは、アクションを終了しました。
    /// </summary>
    private void OnItemAniFinish1()
    {
        // Each slot's callback lowers the count. The last one to finish calls ActionFinished: with
        // two items, the first brings the count to 1, the second to 0.
        allDropItems--;
        mDropItem1.parent.gameObject.SetActive(false);
        if (allDropItems <= 0)
        {
            QuestEventMgr.Instance.ActionFinished();
        }

    }

    /// <summary>
    /// EN: Item 2 animation finished action
    /// JP: 項目2はアニメーションを完了しました。
    /// </summary>
    private void OnItemAniFinish2()
    {
        allDropItems--;
        mDropItem2.parent.gameObject.SetActive(false);
        if (allDropItems <= 0)
        {
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    /// <summary>
    /// EN: Item 3 animation finished action
    /// JP: 項目3はアニメーションを完了しました。
    /// </summary>
    private void OnItemAniFinish3()
    {
        allDropItems--;
        mDropItem3.parent.gameObject.SetActive(false);
        if (allDropItems <= 0)
        {
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    /// <summary>
    /// Starts a versus PVE battle for battleId.
    /// </summary>
    public void OpenBattle(int battleId, int bossId, string msgname = "quest.bossappear.normal")
    {
        GameStateVersus.BattleVersusPVE(battleId, BattleSceneType.CommonBossScene, "bossBattle");
    }

    public void ApplyPoint()
    {
        GameState.PushState("playeraddpoint", null);
    }

    public void LevelUp()
    {
        GameState.PushState("levelup", null);
    }

    /// <summary>
    /// Called when the event queue is empty. It always restores the menu, and sends the
    /// "FinishWalking" tutorial event only after the move reply has arrived.
    /// </summary>
    public void AllCommandFinished()
    {
        if (mReceiveQuestMoveMsg)
        {
            ShowCurrentMenu();

            SendEvent("FTE_Event_Msg", "FinishWalking");
        }
        else
		{
            ShowCurrentMenu();
        }
    }

    /// <summary>
    /// Re-enables and syncs the info panel after a battle. Outside the tutorial, it asks for the
    /// current area again, and the reply reaches OnQuestEnter or OnCityEventEnter through
    /// OnNetEvent to refresh progress and menus.
    /// </summary>
    private void OnBattleFinished()
    {
        if (mInfoDataLink != null)
        {
            if (!mInfoDataLink.enabled)
            {
                mInfoDataLink.enabled = true;
            }
            mInfoDataLink.Sync();
        }
        if(GameStateFTE.IsInFte)
        {
            return;
        }
        if (!string.IsNullOrEmpty(mCurrentExploreLevel))
        {
            if (mExecuteMode == ExcuteMode.EM_CITY)
            {
                Request ns = GetRequest("cityEventEnterArea");
                ns.AddData("id", mCurrentExploreLevel);
                SendRequest(ns);
            }
            else
            {
                Request ns = GetRequest(DataStore_QuestEnter);
                ns.AddData("id", mCurrentExploreLevel);
                SendRequest(ns);
            }
        }
    }

    /// <summary>
    /// Copies the whole move reply into "questmove_bak". CopyForDropItem copies it into
    /// dropitembak, which ShowDropItems binds item paths against.
    /// </summary>
    public void CopyQuestMove()
    {
        JToken jt = GameState.GetDataStore(DataStore_QuestMove).GetValue(string.Empty) as JToken;
        if (jt != null)
        {
            GameState.GetDataStore("questmove_bak").SetValue(string.Empty, jt);
        }
    }

    public void CopyForDropItem()
    {
        JToken jt = GameState.GetDataStore(DataStore_QuestMove).GetValue(string.Empty) as JToken;
        if (jt != null)
        {
            GameState.GetDataStore(DataStore_DropItemBak).SetValue(string.Empty, jt);
        }
    }

    /// <summary>
    /// Sets the guild flag on BossAppearState before pushing the boss appear state, then sends the
    /// tutorial event.
    /// </summary>
    public void OpenQuestBossDialog(bool isInGuild, JToken data)
    {
        BossAppearState.s_IsInGuild = isInGuild;
        GameState.PushState("bossappear", data);
        SendEvent("FTE_Event_Msg", "bossappear");
    }

    /// <summary>
    /// Shows the coin panel with the coin texture for coinId and the amount. The amount is kept for
    /// OnMoveCoinEnd; without the panel, the action finishes at once.
    /// </summary>
    public void MoveCityEventCoin(int coinNum, int coinId)
    {
        if (mCityMoveCoinPanel != null)
        {
            mCityMoveCoinPanel.gameObject.SetActive(true);
            mMoveCityCoin.SetOTAData(UIHelper.GetCityEventOTAPath(coinId), string.Empty);
            mMoveCoinText.text = coinNum.ToString();
            mCurretntScore = coinNum;
        }
        else
		{
            QuestEventMgr.Instance.ActionFinished();
        }
    }

    /// <summary>
    /// On "movecoinend", completes the action, hides the panel, and adds the stored amount to the
    /// score label. A label that does not parse as an integer is left as it is.
    /// </summary>
    private void OnMoveCoinEnd(string param)
    {
        if (param == "movecoinend")
        {
            QuestEventMgr.Instance.ActionFinished();
            mCityMoveCoinPanel.gameObject.SetActive(false);
            int lastscore = 0;
            if (int.TryParse(mScoreText.text, out lastscore))
            {
                mScoreText.text = (mCurretntScore + lastscore).ToString();
            }
        }
    }

    /// <summary>
    /// EN: Open city event rewrad state.
    /// JP: 都市イベント報酬の状態を開きます。
    /// </summary>
    /// <param name="data"></param>
    public void OpenCityEventNextReward(JToken data)
    {
        GameState.PushState(CityEventGenRewardDialogState.StateName, data);
    }

    /// <summary>
    /// EN: Battle after battle rival dialog open.
    /// JP: バトルのライバルの後にダイアログが開くバトル。
    /// </summary>
    /// <param name="data"></param>
    public void BattleRival(JToken data)
    {
        // Starts a city event guild rival PVP battle against the rival's "uid" in the current
        // area.
        GameStateVersus.BattleVersusCityEventGuildRivalPVP(data.Value<string>("uid"),mCurrentExploreLevel);
    }
}
