/*
 * Drives a scripted tutorial as a game state. Initialize builds a fixed table of stages, each an
 * ordered list of steps, and subscribes to state activations and to FTE_Event messages. A stage's
 * next undone step becomes current when it matches the activated state (triggerState) or the event
 * name (triggerEvent); EnterStep then clears the previous overlays and shows the mask, guide text,
 * highlight and drag-arrow screens the step asks for. A step ends through a guide click, a
 * highlight click, a matching finishEvent, autoFinish, or a server fteStepFinish message;
 * FinishStep marks it done and sends completeFTE once its stage has no undone step left.
 * OnPostLogic then runs the finished step's follow-up, a state change and/or a further FTE_Event
 * that can start the next step, while progress can also be seeded from server fteStepData and
 * canned replies replayed from a per-race JSON file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FC;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;

public class GameStateFTE : GameState
{
    public const bool enableFTE = true;
    public const string StateName = "FTE";
    public const string FTE_Event = "FTE_Event_Msg";
	public const string FTE_NET = "FTE_NET_HANDLE";
    /// <summary>
    /// Static and defaulting to true; ProcessBrokenFTE sets it to false for accounts whose name
    /// contains fte_ in any letter case. Online, EnterStep puts step fields on the api endpoint and
    /// fteStepData marks steps by server step number; offline, SendFTEBI sends requests and
    /// completeFTE also carries the race.
    /// </summary>
    public static bool m_bOffline = true;
    /// <summary>
    /// Set by EnterStep and cleared on Initialize or when a stage runs out of undone steps; IsInFte
    /// combines it with stage 1's pending step.
    /// </summary>
    public static bool m_bInFTE = false;
    
    /// <summary>
    /// Holds every stage and step built in Initialize; all lookups scan its lists linearly and
    /// return null while it is unset.
    /// </summary>
    private FTEConfig config_;

    /// <summary>
    /// Stage of the step on screen, -1 when none; EnterStep compares it together with currStep_ to
    /// ignore a repeated trigger of the step already shown.
    /// </summary>
    private int currStageID_ = -1;

    /// <summary>
    /// Canned messages parsed by the FTESelectRace setter and replayed by HandleFTEStageMsg; stays
    /// null until a race file has been found.
    /// </summary>
    private FTEStageListVO m_StageMsgsVO;

    private int m_nFTESelectRace;
    /// <summary>
    /// Both accessors go through the FTE state registered with the state manager, so that state
    /// must exist before use. Setting a race also loads config/responeJson followed by the number,
    /// e.g. race 2 loads config/responeJson2; if no such asset exists, the previously parsed
    /// messages stay in place.
    /// </summary>
    public static int FTESelectRace
    {
        get
        {
            GameStateFTE state = Facade.Instance.stateManager.GetState(StateName) as GameStateFTE;
            return state.m_nFTESelectRace;
        }
        set
        {
            GameStateFTE state = Facade.Instance.stateManager.GetState(StateName) as GameStateFTE;
            state.m_nFTESelectRace = value;
            TextAsset text = Assets.Load<TextAsset>("config/responeJson" + value.ToString());
            if (null != text)
            {
                state.m_StageMsgsVO = JSON.ParseObject<FTEStageListVO>(text.text);
            }
        }
    }
    public static int MoveCount = 0;
    /// <summary>
    /// Remembers one node lifted by ShowHighLight: its layer before the change and each node under
    /// it whose click was switched off, so ResetStep can put both back.
    /// </summary>
    class NodeSave
    {
        public UINode node;
        public int layer;
        public List<UINode> disabled = new List<UINode>();
    }
    /// <summary>
    /// Filled by ShowHighLight and emptied by ResetStep; since EnterStep resets before showing a
    /// step, it holds just the current step's lifted nodes.
    /// </summary>
    List<NodeSave> nodeRecover = new List<NodeSave>();

    UIScreen giftCardScreen;
    UIScreen fteMaskScreen;
    UIScreen guideScreen;
    UIScreen guideHighLight;
    UIScreen screenDrag;

    FTEStep currStep_ = null;
    /// <summary>
    /// currStep_ is the step on screen and FinishStep clears it; postStep_ keeps the same step past
    /// FinishStep so that OnPostLogic, called after it, can still read the follow-up actions, and
    /// OnPostLogic clears it once used.
    /// </summary>
    FTEStep postStep_ = null;

    public static List<string> fteOTAList = new List<string>()
    {
        "ArtOTA/Figure/14005",
        "ArtOTA/Figure/24005",
        "ArtOTA/Figure/14004",
        "ArtOTA/Figure/24004"
    };
    
    /// 自定义行为，以模拟服务器okContinue中reward.json内容
    public static void EmitFTEMsgs(int stage, int step)
    {
        // Static entry point that reaches the registered instance; the replay itself happens in
        // HandleFTEStageMsg.
        GameStateFTE fteState = Facade.Instance.stateManager.GetState(StateName) as GameStateFTE;
        fteState.HandleFTEStageMsg(stage, step);
    }

    private void HandleFTEStageMsg(int stage, int step)
    {
        // Nothing is replayed before a race file has been parsed, or for stage 0.
        if (m_StageMsgsVO == null || stage == 0)
            return ;
        // GetMsg gives the entries for this stage and step, or null when the file has none for
        // them.
        List<JToken> msgs = m_StageMsgsVO.GetMsg(stage, step);
        if (msgs == null)
            return;
        for(int i = 0; i < msgs.Count; ++i)
        {
            string msgId = msgs[i].Value<string>("id");
            // Each entry is emitted in file order as an OnNetEvent on the global emitter, with a
            // ResponseHead built from the whole entry and the entry's data field as payload.
            Facade.Instance.emitter.Emit<FC.Net.ResponseHead, JToken>("OnNetEvent", new FC.Net.ResponseHead(msgs[i]), msgs[i].Value<JToken>("data"));
        }
    }
    
    public override string id
    {
        get { return StateName; }
    }

    // 当制作完成后，需要是Static的状态。
    public override  bool IsStatic { get { return true; } }

    /// <summary>
    /// Resets the static flags, subscribes the two handlers, then builds config_ from scratch, so
    /// done flags from an earlier run do not survive. Stages are added in id order 1 to 12, and
    /// OnStateActive and OnFTEMsg visit them in that list order.
    /// </summary>
    public override void Initialize()
    {
        MoveCount = 0;
        m_bInFTE = false;
        // Each state activation reaches OnStateActive with the state id, which is compared with
        // triggerState.
        Facade.Instance.stateManager.emitter.On<string>("EventStateActive", OnStateActive);

        // Names arriving under FTE_Event are matched against triggerEvent and finishEvent;
        // OnPostLogic passes its postEvent under this name as well.
        Facade.Instance.emitter.On<object>(FTE_Event, OnFTEMsg);

        config_ = new FTEConfig();

        // 第一关，创建队伍

        FTEStage stage1 = new FTEStage();
        // Stage 1 steps are added with ids rising by ten from 40 to 270. GetNextStep walks list
        // order while the online fteStepData branch marks steps by id, so the two orders must stay
        // the same.
        stage1.id = 1;
        config_.stages.Add(stage1);

        // 零魂抽卡
        FTEStep stage1_step1 = new FTEStep();
        stage1_step1.id = 40;
        // OnStateActive enters this step when the chrome state activates and it is stage 1's next
        // undone step; canContinue is read by GetNextContinueStep.
        stage1_step1.triggerState = "chrome";
        stage1_step1.needServer = false;
        stage1_step1.stepCommit = false;
        stage1_step1.canContinue = true;
        stage1_step1.showGiftCard = false;
        stage1_step1.guideMsg = "fte.step.40";
        stage1_step1.highLight = "Menu_List[1]";
        stage1_step1.sizeOffset = new Vector2(-10, -10);
        stage1_step1.prepare = new FTEPrevStep();
        stage1_step1.prepare.gotoState = "chrome";
        stage1.steps.Add(stage1_step1);

        //开始远征
        FTEStep stage1_step2 = new FTEStep();
        stage1_step2.id = 50;
        stage1_step2.triggerState = "questmain";
        // With needServer set and online mode, EnterStep puts fteStep 50 and fteStepCommit False
        // on the api endpoint; OnClickHighLight does not finish such a step, so it waits for an
        // fteStepFinish reply.
        stage1_step2.needServer = true;
        stage1_step2.stepCommit = false;
        stage1_step2.showGiftCard = false;
        stage1_step2.guideMsg = "fte.step.50";
        stage1_step2.guidePos = new Vector4(0, 0, 0.45f, 0.18f);
        // highLight, highLightParent and sizeOffset are handed unchanged to the UINodeLockTarget
        // that ShowHighLight attaches.
        stage1_step2.highLight = "1_1:response_area";
        stage1_step2.highLightParent = 1;
        stage1.steps.Add(stage1_step2);

        //选择关卡
        FTEStep stage1_step3 = new FTEStep();
        stage1_step3.id = 60;
        // Entered from OnFTEMsg when ShowAreaList is posted, not from a state activation.
        stage1_step3.triggerEvent = "ShowAreaList";
        stage1_step3.needServer = true;
        stage1_step3.stepCommit = false;
        stage1_step3.showGiftCard = false;
        stage1_step3.highLight = "quest_level_1_1_0";
        stage1.steps.Add(stage1_step3);

        //进入关卡
        FTEStep stage1_step4 = new FTEStep();
        stage1_step4.id = 70;
        stage1_step4.triggerState = "questexplore";
        stage1_step4.needServer = true;
        // stepCommit is sent as the string True in fteStepCommit while this step is current
        // online.
        stage1_step4.stepCommit = true;
        stage1_step4.showGiftCard = false;
        stage1_step4.showMask = false;
        stage1_step4.guideMsg = "fte.step.70";
        stage1_step4.highLight = "Menu_List[0]";
        stage1_step4.sizeOffset = new Vector2(-10, -10);
        stage1.steps.Add(stage1_step4);

        //FTE-走动
        FTEStep stage1_step5 = new FTEStep();
        stage1_step5.id = 80;
        stage1_step5.triggerState = "questexplore";
        // Has both triggers: the questexplore activation in OnStateActive or a FinishWalking event
        // in OnFTEMsg can enter it, and EnterStep's same-step guard stops the second one from
        // rebuilding the screens.
        stage1_step5.triggerEvent = "FinishWalking";
        stage1_step5.needServer = true;
        stage1_step5.stepCommit = true;
        stage1_step5.canContinue = true;
        stage1_step5.showGiftCard = false;
        stage1_step5.showMask = false;
        stage1_step5.guideMsg = "fte.step.80";
        stage1_step5.highLight = "Menu_List[0]";
        stage1_step5.sizeOffset = new Vector2(-10, -10);
        stage1_step5.prepare = new FTEPrevStep();
        stage1_step5.prepare.requestID = "FTERequestQuest";
        stage1.steps.Add(stage1_step5);

        //FTE-走动
        FTEStep stage1_step6 = new FTEStep();
        // Steps 90 to 110 repeat step 80; each becomes next only after the one before it has been
        // finished by the server, and a FinishWalking event or questexplore activation then enters
        // it.
        stage1_step6.id = 90;
        stage1_step6.triggerState = "questexplore";
        stage1_step6.triggerEvent = "FinishWalking";
        stage1_step6.needServer = true;
        stage1_step6.stepCommit = true;
        stage1_step6.canContinue = true;
        stage1_step6.showGiftCard = false;
        stage1_step6.showMask = false;
        stage1_step6.guideMsg = "fte.step.90";
        stage1_step6.highLight = "Menu_List[0]";
        stage1_step6.sizeOffset = new Vector2(-10, -10);
        stage1_step6.prepare = new FTEPrevStep();
        stage1_step6.prepare.requestID = "FTERequestQuest";
        stage1.steps.Add(stage1_step6);

        //FTE-走动
        FTEStep stage1_step7 = new FTEStep();
        stage1_step7.id = 100;
        stage1_step7.triggerState = "questexplore";
        stage1_step7.triggerEvent = "FinishWalking";
        stage1_step7.needServer = true;
        stage1_step7.stepCommit = true;
        stage1_step7.canContinue = true;
        stage1_step7.showGiftCard = false;
        stage1_step7.showMask = false;
        stage1_step7.guideMsg = "fte.step.100";
        stage1_step7.highLight = "Menu_List[0]";
        stage1_step7.sizeOffset = new Vector2(-10, -10);
        stage1_step7.prepare = new FTEPrevStep();
        stage1_step7.prepare.requestID = "FTERequestQuest";
        stage1.steps.Add(stage1_step7);

        //FTE-走动
        FTEStep stage1_step8 = new FTEStep();
        stage1_step8.id = 110;
        stage1_step8.triggerState = "questexplore";
        stage1_step8.triggerEvent = "FinishWalking";
        stage1_step8.needServer = true;
        stage1_step8.stepCommit = true;
        stage1_step8.canContinue = true;
        stage1_step8.showGiftCard = false;
        stage1_step8.showMask = false;
        stage1_step8.guideMsg = "fte.step.110";
        stage1_step8.highLight = "Menu_List[0]";
        stage1_step8.sizeOffset = new Vector2(-10, -10);
        stage1_step8.prepare = new FTEPrevStep();
        stage1_step8.prepare.requestID = "FTERequestQuest";
        stage1.steps.Add(stage1_step8);

        //点击第一个Boss
        FTEStep stage1_step9 = new FTEStep();
        stage1_step9.id = 120;
        stage1_step9.triggerState = "Versus";
        stage1_step9.needServer = true;
        stage1_step9.stepCommit = true;
        stage1_step9.canContinue = true;
        stage1_step9.showGiftCard = false;
        stage1_step9.guideMsg = "fte.step.120";
        stage1_step9.highLight = "Menu_List[0]";
        stage1_step9.sizeOffset = new Vector2(-10, -10);
        stage1.steps.Add(stage1_step9);

        //战斗剧情
        FTEStep stage1_step10 = new FTEStep();
        stage1_step10.id = 130;
        // needServer is off, so a click on the highlight finishes this step through
        // OnClickHighLight; its postStep goes to chrome with clearState set when the lock target
        // raises Event_Post_Logic.
        stage1_step10.triggerState = "PVEResult";
        stage1_step10.needServer = false;
        stage1_step10.stepCommit = false;
        stage1_step10.canContinue = false;
        stage1_step10.showGiftCard = false;
        stage1_step10.showMask = false;
        stage1_step10.highLight = "Menu_List[1]";
        stage1_step10.sizeOffset = new Vector2(-10, -10);
        stage1_step10.postStep = new FTEPostStep();
        stage1_step10.postStep.gotoState = "chrome";
        stage1_step10.postStep.clearState = true;
        stage1.steps.Add(stage1_step10);

        //点击菜单：零魂
        FTEStep stage1_step11 = new FTEStep();
        stage1_step11.id = 140;
        stage1_step11.triggerState = "chrome";
        stage1_step11.needServer = false;
        stage1_step11.stepCommit = false;
        stage1_step11.canContinue = true;
        stage1_step11.showGiftCard = false;
        stage1_step11.guideMsg = "fte.step.140";
        stage1_step11.highLight = "Menu_List[0]";
        stage1_step11.sizeOffset = new Vector2(-10, -10);
        stage1_step11.prepare = new FTEPrevStep();
        stage1_step11.prepare.gotoState = "chrome";
        stage1.steps.Add(stage1_step11);

        //点击零魂按钮
        FTEStep stage1_step12 = new FTEStep();
        stage1_step12.id = 150;
        stage1_step12.triggerState = "summon";
        stage1_step12.needServer = true;
        stage1_step12.stepCommit = true;
        stage1_step12.showGiftCard = false;
        stage1_step12.guidePos = new Vector4(0, 0, 0.4f, 0.2f);
        stage1_step12.highLight = "SummonItemGrid[0]:Do_Summon";
        stage1_step12.highLightParent = 1;
        stage1.steps.Add(stage1_step12);

        //零魂结果
        FTEStep stage1_step13 = new FTEStep();
        stage1_step13.id = 160;
        stage1_step13.triggerEvent = "summonresult";
        stage1_step13.needServer = false;
        stage1_step13.stepCommit = false;
        stage1_step13.canContinue = false;
        stage1_step13.showGiftCard = false;
        stage1_step13.showMask = false;
        // autoFinish makes EnterStep finish this step at once and run OnPostLogic, so reaching
        // summonresult leads straight back to chrome, where step 170 waits on triggerState chrome.
        stage1_step13.autoFinish = true;
        stage1_step13.postStep = new FTEPostStep();
        stage1_step13.postStep.gotoState = "chrome";
        stage1_step13.postStep.clearState = true;
        stage1.steps.Add(stage1_step13);

        //点击队伍
        FTEStep stage1_step14 = new FTEStep();
        stage1_step14.id = 170;
        stage1_step14.triggerState = "chrome";
        stage1_step14.needServer = false;
        stage1_step14.stepCommit = false;
        stage1_step14.canContinue = true;
        stage1_step14.showGiftCard = false;
        stage1_step14.guideMsg = "fte.step.170";
        stage1_step14.highLight = "Menu_List[2]";
        stage1_step14.sizeOffset = new Vector2(-10, -10);
        stage1_step14.prepare = new FTEPrevStep();
        stage1_step14.prepare.gotoState = "chrome";
        stage1.steps.Add(stage1_step14);

        //进入队伍
        FTEStep stage1_step15 = new FTEStep();
        stage1_step15.id = 180;
        stage1_step15.triggerState = "MainParty";
        stage1_step15.needServer = false;
        stage1_step15.stepCommit = false;
        stage1_step15.canContinue = false;
        stage1_step15.showGiftCard = false;
        stage1_step15.highLight = "Menu_List[0]";
        stage1_step15.sizeOffset = new Vector2(-10, -10);
        stage1.steps.Add(stage1_step15);

        //进入编辑队伍
        FTEStep stage1_step16 = new FTEStep();
        stage1_step16.id = 190;
        stage1_step16.triggerState = "EditParty";
        stage1_step16.needServer = false;
        stage1_step16.stepCommit = false;
        stage1_step16.canContinue = false;
        stage1_step16.showGiftCard = false;
        stage1_step16.guideMsg = "fte.step.190";
        stage1_step16.highLight = "DeckColumn[1]";
        stage1_step16.arrowPos = 0;
        // A drag step: the lock target allows dragging instead of clicking, ShowDrag draws an
        // arrow from dragFrom to dragTarget, and OnClickGuide ignores it, leaving finishEvent
        // DropToList to end it.
        stage1_step16.drag = new FTEDrag();
        stage1_step16.drag.dragFrom = "DeckColumn[1]";
        stage1_step16.drag.dragTarget = "CardList[0]";
        stage1_step16.finishEvent = "DropToList";
        // EnterStep passes the negation of this flag to GameStateEditParty.AddRigidbody, and
        // FinishStep passes true again.
        stage1_step16.disableCellInParty = true;
        stage1.steps.Add(stage1_step16);

        //拖回卡牌列表
        FTEStep stage1_step17 = new FTEStep();
        stage1_step17.id = 200;
        stage1_step17.isDragList = false;
        // Triggered by the same name as step 190's finishEvent: OnFTEMsg finishes 190, re-reads
        // the next step, finds 200 waiting on DropToList and enters it in the same call.
        stage1_step17.triggerEvent = "DropToList";
        stage1_step17.needServer = false;
        stage1_step17.stepCommit = false;
        stage1_step17.canContinue = false;
        stage1_step17.showGiftCard = false;
        stage1_step17.highLight = "CardList[0]";
        stage1_step17.arrowPos = 0;
        stage1_step17.drag = new FTEDrag();
        stage1_step17.drag.dragFrom = "CardList[0]";
        stage1_step17.drag.dragTarget = "DeckColumn[1]";
        stage1_step17.finishEvent = "DropToDeck";
        stage1_step17.disableCellInParty = true;
        stage1.steps.Add(stage1_step17);

        //拖到整备位
        FTEStep stage1_step18 = new FTEStep();
        stage1_step18.id = 210;
        stage1_step18.triggerEvent = "DropToDeck";
        stage1_step18.needServer = true;
        stage1_step18.stepCommit = true;
        stage1_step18.canContinue = false;
        stage1_step18.showGiftCard = false;
        stage1_step18.guideMsg = "fte.step.210";
        stage1_step18.highLight = "Menu_List[1]";
        stage1_step18.sizeOffset = new Vector2(-10, -10);
        stage1.steps.Add(stage1_step18);

        //回到队伍界面
        FTEStep stage1_step19 = new FTEStep();
        stage1_step19.id = 220;
        stage1_step19.triggerState = "MainParty";
        stage1_step19.needServer = false;
        stage1_step19.stepCommit = false;
        stage1_step19.canContinue = true;
        stage1_step19.showGiftCard = false;
        stage1_step19.guideMsg = "fte.step.220";
        stage1_step19.highLight = "Menu_List[1]";
        stage1_step19.sizeOffset = new Vector2(-10, -10);
        stage1_step19.prepare = new FTEPrevStep();
        stage1_step19.prepare.gotoState = "MainParty";
        stage1.steps.Add(stage1_step19);

        //进入吸收
        FTEStep stage1_step20 = new FTEStep();
        stage1_step20.id = 230;
        stage1_step20.isDragList = false;
        stage1_step20.triggerState = "enhanceCard";
        stage1_step20.needServer = false;
        stage1_step20.stepCommit = false;
        stage1_step20.canContinue = false;
        stage1_step20.showGiftCard = false;
        stage1_step20.guideMsg = "fte.step.230";
        stage1_step20.guidePos = new Vector4(0, 0, 0.4f, 0.65f);
        stage1_step20.highLight = "CardList[0]";
        stage1_step20.arrowPos = 0;
        stage1_step20.drag = new FTEDrag();
        stage1_step20.drag.dragFrom = "CardList[0]";
        stage1_step20.drag.dragTarget = "ID_MainCardPanel";
        stage1_step20.finishEvent = "DropToEnhance";
        stage1.steps.Add(stage1_step20);

        //拖到吸收列表中
        FTEStep stage1_step21 = new FTEStep();
        stage1_step21.id = 240;
        stage1_step21.isDragList = false;
        // One DropToEnhance ends step 230 and starts 240, and a second one ends 240 and starts
        // 250, because OnFTEMsg checks finishEvent before re-reading the next step.
        stage1_step21.triggerEvent = "DropToEnhance";
        stage1_step21.needServer = false;
        stage1_step21.stepCommit = false;
        stage1_step21.canContinue = false;
        stage1_step21.showGiftCard = false;
        stage1_step21.highLight = "CardList[0]";
        stage1_step21.arrowPos = 0;
        stage1_step21.drag = new FTEDrag();
        stage1_step21.drag.dragFrom = "CardList[0]";
        stage1_step21.drag.dragTarget = "EnhanceCard_SelectedCardList";
        stage1_step21.finishEvent = "DropToEnhance";
        stage1.steps.Add(stage1_step21);

        //点击吸收按钮
        FTEStep stage1_step22 = new FTEStep();
        stage1_step22.id = 250;
        stage1_step22.triggerEvent = "DropToEnhance";
        stage1_step22.needServer = true;
        stage1_step22.stepCommit = true;
        stage1_step22.canContinue = false;
        stage1_step22.showGiftCard = false;
        stage1_step22.guideMsg = "fte.step.250";
        stage1_step22.guidePos = new Vector4(0, 0, 0.4f, 0.4f);
        stage1_step22.highLight = "EnhanceCard_Enhance";
        stage1_step22.highLightParent = 1;
        stage1.steps.Add(stage1_step22);

        //吸收结果界面
        FTEStep stage1_step23 = new FTEStep();
        stage1_step23.id = 260;
        stage1_step23.triggerState = "enhanceResult";
        stage1_step23.needServer = false;
        stage1_step23.stepCommit = false;
        stage1_step23.canContinue = false;
        stage1_step23.showGiftCard = false;
        stage1_step23.highLight = "Menu_List[0]";
        stage1_step23.sizeOffset = new Vector2(-10, -10);
        stage1_step23.postStep = new FTEPostStep();
        stage1_step23.postStep.gotoState = "chrome";
        stage1_step23.postStep.clearState = true;
        stage1.steps.Add(stage1_step23);

        //点击队伍
        FTEStep stage1_step24 = new FTEStep();
        stage1_step24.id = 270;
        stage1_step24.triggerState = "chrome";
        stage1_step24.needServer = false;
        stage1_step24.stepCommit = false;
        stage1_step24.canContinue = true;
        stage1_step24.showGiftCard = false;
        stage1_step24.guideMsg = "fte.step.270";
        stage1_step24.highLight = "Menu_List[1]";
        stage1_step24.sizeOffset = new Vector2(-10, -10);
        stage1_step24.prepare = new FTEPrevStep();
        stage1_step24.prepare.gotoState = "chrome";
        stage1.steps.Add(stage1_step24);

        //-------------------------------------------

        FTEStage stage2 = new FTEStage();
        stage2.id = 2;
        config_.stages.Add(stage2);

        // 小队成立
        FTEStep step1000 = new FTEStep();
        step1000.id = 1000;
        // autoFinish without a follow-up: UnlockSecondSquad just marks this step done, leaving
        // step 1010 as the stage's next step.
        step1000.triggerEvent = "UnlockSecondSquad";
        step1000.needServer = false;
        step1000.stepCommit = false;
        step1000.autoFinish = true;
        stage2.steps.Add(step1000);

        FTEStep step1010 = new FTEStep();
        step1010.id = 1010;
        // FinishWalking is also the trigger of stage 1 steps 80 to 110 and of step 3010; OnFTEMsg
        // checks every stage, so one event can match a pending step in several of them.
        step1010.triggerEvent = "FinishWalking";
        step1010.needServer = false;
        step1010.stepCommit = false;
        step1010.postStep = new FTEPostStep();
        // With a guide message and no highlight or drag, a guide click finishes this step;
        // OnPostLogic then posts bigcard1, on which step 1020 triggers.
        step1010.postStep.postEvent = "bigcard1";
        step1010.guideMsg = "fte.step.1010";
        stage2.steps.Add(step1010);

        FTEStep step1020 = new FTEStep();
        step1020.id = 1020;
        step1020.triggerEvent = "bigcard1";
        step1020.needServer = false;
        step1020.stepCommit = false;
        step1020.guideMsg = "fte.step.1020";
        step1020.postStep = new FTEPostStep();
        step1020.postStep.postEvent = "bigcard2";
        // pushState is used only when gotoState is empty; here MainParty is pushed and then
        // bigcard2 is posted for step 1030.
        step1020.postStep.pushState = "MainParty";
        step1020.postStep.clearState = false;
        stage2.steps.Add(step1020);

        FTEStep step1030 = new FTEStep();
        step1030.id = 1030;
        step1030.triggerEvent = "bigcard2";
        step1030.needServer = false;
        step1030.stepCommit = false;
        step1030.guideMsg = "fte.step.1030";
        stage2.steps.Add(step1030);

        FTEStage stage3 = new FTEStage();
        stage3.id = 3;
        config_.stages.Add(stage3);

        FTEStep step2000 = new FTEStep();
        step2000.id = 2000;
        step2000.triggerEvent = "UnlockThirdSquad";
        step2000.needServer = false;
        step2000.stepCommit = false;
        // Stage 3 has only this step, so finishing it from a guide click leaves GetNextStep null
        // and FinishStep sends completeFTE with fteId 3.
        step2000.guideMsg = "fte.step.2000";
        stage3.steps.Add(step2000);

        FTEStage stage4 = new FTEStage();
        stage4.id = 4;
        config_.stages.Add(stage4);

        FTEStep step3000 = new FTEStep();
        step3000.id = 3000;
        step3000.triggerEvent = "BeginEnvolveFTE";
        step3000.needServer = false;
        step3000.stepCommit = false;
        // Entering on BeginEnvolveFTE finishes the step at once, so step 3010 becomes next and
        // waits for FinishWalking.
        step3000.autoFinish = true;
        stage4.steps.Add(step3000);

        FTEStep step3010 = new FTEStep();
        step3010.id = 3010;
        step3010.triggerEvent = "FinishWalking";
        step3010.needServer = false;
        step3010.stepCommit = false;
        step3010.guideMsg = "fte.step.3010";
        step3010.postStep = new FTEPostStep();
        // Pushing evolveCard activates the state that step 3020 waits on.
        step3010.postStep.pushState = "evolveCard";
        stage4.steps.Add(step3010);

        FTEStep step3020 = new FTEStep();
        step3020.id = 3020;
        step3020.triggerState = "evolveCard";
        step3020.needServer = false;
        step3020.stepCommit = false;
        step3020.guideMsg = "fte.step.3020";
        stage4.steps.Add(step3020);

        FTEStage stage5 = new FTEStage();
        stage5.id = 5;
        config_.stages.Add(stage5);

        FTEStep step4000 = new FTEStep();
        step4000.id = 4000;
        step4000.triggerEvent = "BeginArenaFTE";
        step4000.needServer = false;
        step4000.stepCommit = false;
        step4000.autoFinish = true;
        step4000.postStep = new FTEPostStep();
        step4000.postStep.gotoState = "chrome";
        // autoFinish plus gotoState: BeginArenaFTE sends the player to chrome, where step 4010
        // waits.
        step4000.postStep.clearState = true;
        stage5.steps.Add(step4000);

        FTEStep step4010 = new FTEStep();
        step4010.id = 4010;
        step4010.triggerState = "chrome";
        step4010.needServer = false;
        step4010.stepCommit = false;
        step4010.guideMsg = "fte.step.4010";
        // Has a highlight and needServer off, so it ends through OnClickHighLight rather than a
        // guide click.
        step4010.highLight = "Menu_List[4]";
        stage5.steps.Add(step4010);

        FTEStep step4020 = new FTEStep();
        step4020.id = 4020;
        step4020.triggerState = "arenaLobby";
        step4020.needServer = false;
        step4020.stepCommit = false;
        step4020.guideMsg = "fte.step.4020";
        step4020.postStep = new FTEPostStep();
        step4020.postStep.pushState = "MainParty";
        // param is passed along with pushState to GameState.PushState by OnPostLogic.
        step4020.postStep.param = new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA);
        stage5.steps.Add(step4020);

        FTEStage stage6 = new FTEStage();
        stage6.id = 6;
        config_.stages.Add(stage6);

        FTEStep step5000 = new FTEStep();
        step5000.id = 5000;
        step5000.triggerEvent = "BeginCardProfile";
        step5000.needServer = false;
        step5000.stepCommit = false;
        step5000.guideMsg = "fte.step.5000";
        // With highLighScreen set, ShowHighLight looks up each highLightList entry by this screen
        // and the full entry name; the seven nodes found are lifted and their clickable nodes
        // disabled until the step resets.
        step5000.highLighScreen = "cardProfile";
        step5000.highLightList.Add("ID_Rarity");
        step5000.highLightList.Add("Stars");
        step5000.highLightList.Add("ID_HP");
        step5000.highLightList.Add("ID_ATK");
        step5000.highLightList.Add("ID_HP_Icon");
        step5000.highLightList.Add("ID_ATK_Icon");
        step5000.highLightList.Add("evolveLevel");
        step5000.postStep = new FTEPostStep();
        step5000.postStep.postEvent = "SkillDesc";
        stage6.steps.Add(step5000);

        FTEStep step5010 = new FTEStep();
        step5010.id = 5010;
        step5010.triggerEvent = "SkillDesc";
        step5010.needServer = false;
        step5010.stepCommit = false;
        step5010.guideMsg = "fte.step.5010";
        // No highLighScreen here, so these entries are resolved through screensManager by the text
        // before the first colon and then child by child.
        step5010.highLightList.Add("ID_SkillName");
        step5010.highLightList.Add("ID_SkillDesc");
        step5010.postStep = new FTEPostStep();
        step5010.postStep.postEvent = "ComboDesc";
        stage6.steps.Add(step5010);

        FTEStep step5020 = new FTEStep();
        step5020.id = 5020;
        step5020.triggerEvent = "ComboDesc";
        step5020.needServer = false;
        step5020.stepCommit = false;
        step5020.guideMsg = "fte.step.5020";
        step5020.guidePos = new Vector4(0, 0, 0.15f, 0.4f);
        step5020.highLightList.Add("ID_Combo_Panel");
        step5020.postStep = new FTEPostStep();
        step5020.postStep.postEvent = "ComboDescSingle";
        stage6.steps.Add(step5020);

        FTEStep step5030 = new FTEStep();
        step5030.id = 5030;
        step5030.triggerEvent = "ComboDescSingle";
        step5030.needServer = false;
        step5030.stepCommit = false;
        step5030.guideMsg = "fte.step.5030";
        step5030.guidePos = new Vector4(0, 0, 0.15f, 0.4f);
        // Unlike the -10 offsets used elsewhere, this step hands a positive offset and
        // highLightParent 2 to the lock target.
        step5030.highLight = "ComboList[0]:ComboPanel";
        step5030.highLightParent = 2;
        step5030.sizeOffset = new Vector2(15, 15);
        stage6.steps.Add(step5030);

        FTEStep step5040 = new FTEStep();
        step5040.id = 5040;
        step5040.triggerState = "ComboInfo";
        step5040.needServer = false;
        step5040.stepCommit = false;
        step5040.guideMsg = "fte.step.5040";
        stage6.steps.Add(step5040);

        FTEStage stage7 = new FTEStage();
        stage7.id = 7;
        config_.stages.Add(stage7);

        FTEStep step6010 = new FTEStep();
        step6010.id = 6010;
        step6010.triggerEvent = "bossappear";
        step6010.needServer = false;
        step6010.stepCommit = false;
        // showMask pushes the ScreenMask screen at layer 20 while this step is current.
        step6010.showMask = true;
        step6010.guideMsg = "fte.step.6010";
        step6010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage7.steps.Add(step6010);

        FTEStage stage8 = new FTEStage();
        stage8.id = 8;
        config_.stages.Add(stage8);

        FTEStep step7010 = new FTEStep();
        step7010.id = 7010;
        step7010.triggerEvent = "summonBoss";
        step7010.postStep = new FTEPostStep();
        // A guide click on 7010 finishes it and OnPostLogic posts guide1, which enters 7020; 7020
        // in turn posts guide2 for 7030.
        step7010.postStep.postEvent = "guide1";
        step7010.needServer = false;
        step7010.stepCommit = false;
        step7010.showMask = true;
        step7010.guideMsg = "fte.step.7010";
        step7010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage8.steps.Add(step7010);

        FTEStep step7020 = new FTEStep();
        step7020.id = 7020;
        step7020.triggerEvent = "guide1";
        step7020.postStep = new FTEPostStep();
        step7020.postStep.postEvent = "guide2";
        step7020.needServer = false;
        step7020.stepCommit = false;
        step7020.showMask = true;
        step7020.guideMsg = "fte.step.7020";
        step7020.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage8.steps.Add(step7020);

        FTEStep step7030 = new FTEStep();
        step7030.id = 7030;
        step7030.triggerEvent = "guide2";
        step7030.needServer = false;
        step7030.stepCommit = false;
        step7030.showMask = true;
        step7030.guideMsg = "fte.step.7030";
        step7030.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage8.steps.Add(step7030);

        FTEStage stage9 = new FTEStage();
        stage9.id = 9;
        config_.stages.Add(stage9);

        // Stages 9 to 12 each hold one masked guide step entered by its own event; a guide click
        // finishes it and, with no step left, sends completeFTE for that stage.
        FTEStep step8010 = new FTEStep();
        step8010.id = 8010;
        step8010.triggerEvent = "showGuildMain";
        step8010.needServer = false;
        step8010.stepCommit = false;
        step8010.showMask = true;
        step8010.guideMsg = "fte.step.8010";
        step8010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage9.steps.Add(step8010);

        FTEStage stage10 = new FTEStage();
        stage10.id = 10;
        config_.stages.Add(stage10);

        FTEStep step9010 = new FTEStep();
        step9010.id = 9010;
        step9010.triggerEvent = "showGuildMember";
        step9010.needServer = false;
        step9010.stepCommit = false;
        step9010.showMask = true;
        step9010.guideMsg = "fte.step.9010";
        step9010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage10.steps.Add(step9010);

        FTEStage stage11 = new FTEStage();
        stage11.id = 11;
        config_.stages.Add(stage11);

        FTEStep step10010 = new FTEStep();
        step10010.id = 10010;
        step10010.triggerEvent = "showGuildLeaderBoard";
        step10010.needServer = false;
        step10010.stepCommit = false;
        step10010.showMask = true;
        step10010.guideMsg = "fte.step.10010";
        step10010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage11.steps.Add(step10010);

        FTEStage stage12 = new FTEStage();
        stage12.id = 12;
        config_.stages.Add(stage12);

        FTEStep step11010 = new FTEStep();
        step11010.id = 11010;
        step11010.triggerEvent = "showGuildOption";
        step11010.needServer = false;
        step11010.stepCommit = false;
        step11010.showMask = true;
        step11010.guideMsg = "fte.step.11010";
        step11010.guidePos = new Vector4(0, 0, 0.1f, 0.4f);
        stage12.steps.Add(step11010);
    }
    
    public override void Dispose()
    {
        base.Dispose();
    }

    // -------------------------------------- 网络数据处理
    public override bool OnNetEvent(string id, JToken data)
    {
        // Handles three server message ids; every branch returns false.
        switch (id)
        {
            case "fteStepFinish":
                FC.Debug.Log("fteStepFinish_______" + data);
                // Reads the stage and step the server reports as finished and runs FinishStep as a
                // click would, but OnPostLogic is not called here.
                int stageFinish = data.Value<int>("fteId");
                int stepFinish = data.Value<int>("fteStep");
                FinishStep(stageFinish, stepFinish);
                return false;
            case "fteStepForce":
                FC.Debug.Log("fteStepForce_______" + data);
                return false;
            case "fteStepData":
                FC.Debug.Log("fteStepData________" + data);
                // Each element describes one stage with fteId, fteStep and fteStatus, each left at
                // 0 when absent; int.Parse throws on text that is not an integer.
                JArray array = data as JArray;
                if (array != null)
                {
                    for (int i = 0; i < array.Count; ++i)
                    {
                        int stageJson = 0;
                        int stepJson = 0;
                        bool stepDone = false;
                        JObject json = array[i] as JObject;
                        if (json.Property("fteId") != null)
                        {
                            stageJson = int.Parse(json["fteId"].ToString());
                        }
                        if (json.Property("fteStep") != null)
                        {
                            stepJson = int.Parse(json["fteStep"].ToString());
                        }
                        if (json.Property("fteStatus") != null)
                        {
                            stepDone = int.Parse(json["fteStatus"].ToString()) != 0;
                        }
                        // Elements naming a stage id not in config_ are skipped.
                        FTEStage stage = GetStage(stageJson);
                        if (stage != null)
                        {
                            // A nonzero fteStatus marks the whole stage done, so GetNextStep
                            // returns null for it from then on whatever the step flags say.
                            stage.done = stepDone;
                            if (!m_bOffline)
                            {
                                // Online, every step whose id is at most fteStep is marked done;
                                // for stage 1 with fteStep 100, steps 40 to 100 are done and 110
                                // becomes next.
                                foreach (FTEStep step in stage.steps)
                                {
                                    if (step.id <= stepJson)
                                    {
                                        step.done = true;
                                    }
                                }
                            }
                            else
                            {
                                // Offline, step flags change only when fteStatus says the stage is
                                // finished; then all its steps are marked done, otherwise local
                                // flags stay.
                                if (stepDone)
                                {
                                    foreach (FTEStep step in stage.steps)
                                    {
                                        step.done = true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
        }
        return false;
    }

    protected override void OnEnter(object data)
    {
    }

    protected override void OnLeave()
    {
    }

    // -------------------------------------- 界面处理

    private void ShowGiftCard(bool show)
    {
        // The gift card is pushed at layer 10 while the other overlays here use 20; RemoveScreen
        // is given the same name and layer when hiding.
        if (show)
        {
            giftCardScreen = CreateScreen("GiftCard");

            UINode battle = giftCardScreen.GetUINode("ID_Battle");
            UIEventListener.Get(battle.gameObject).onClick = OnClickBattle;

            // push giftCard, 层10
            PushScreen(giftCardScreen, 10);
        }
        else
        {
            RemoveScreen("GiftCard", 10);
            giftCardScreen = null;
        }
    }
    private void OnClickBattle(GameObject obj)
    {

    }

    private void ShowMask(bool show)
    {
        if (show)
        {
            fteMaskScreen = CreateScreen("ScreenMask");
            PushScreen(fteMaskScreen, 20);
        }
        else
        {
            RemoveScreen("ScreenMask", 20);
        }
    }
    
    private void ShowGuide(FTEStep step)
    {
        if (step != null)
        {
            // The guide is shown only when the key resolves to non-empty text; otherwise, and for
            // a null step, control falls through to removing the guide screen.
            string msg = StringUtil.GetString(step.guideMsg);
            if (!string.IsNullOrEmpty(msg))
            {
                guideScreen = CreateScreen("FTEGuide");

                UINode guideMsgNode = guideScreen.GetUINode("ID_GuideMsg");
                guideMsgNode.SetData(msg);

                UINode guideNode = guideScreen.GetUINode("ID_GuidePanel");
                // guidePos x and y become the panel position and z and w its unified position;
                // step 50's (0, 0, 0.45, 0.18) sets only the unified part.
                guideNode.position = new Vector2(step.guidePos.x, step.guidePos.y);
                guideNode.unifiedPosition = new Vector2(step.guidePos.z, step.guidePos.w);

                PushScreen(guideScreen, 20);

                // The whole guide screen takes clicks; OnClickGuide decides whether a click ends
                // the step.
                UIEventListener.Get(guideScreen.gameObject).onClick = OnClickGuide;
                return;
            }

        }
        RemoveScreen("FTEGuide", 20);
        guideScreen = null;
    }

    private void OnClickGuide(GameObject obj)
    {
        // Only plain text steps, with a guide message and neither highlight nor drag, end on a
        // guide click; the follow-up runs right after finishing.
        if (!string.IsNullOrEmpty(currStep_.guideMsg) && string.IsNullOrEmpty(currStep_.highLight) && currStep_.drag == null)
        {
            FinishStep(currStageID_, currStep_.id);
            OnPostLogic();
        }
    }

    private void ShowHighLight(FTEStep step)
    {
        // The lock target on the click area is configured from the step; clicking and dragging
        // exclude each other, chosen by whether the step has a drag.
        if (step != null && !string.IsNullOrEmpty(step.highLight))
        {
            guideHighLight = CreateScreen("FTEHighLight");

            UINode hlClickArea = guideHighLight.GetUINode("ID_ClickArea");
            UINodeLockTarget target = hlClickArea.gameObject.AddComponent<UINodeLockTarget>();
            target.draglist = step.isDragList;
            target.targetID = step.highLight;
            target.arrowPos = step.arrowPos;
            target.highlightParent = step.highLightParent;
            target.sizeOffset = step.sizeOffset;
            target.enableClick = step.drag == null;
            target.enableDrag = step.drag != null;
            // Event_Click finishes steps that do not need the server; Event_Post_Logic runs the
            // follow-up, letting a highlight step chain into the next.
            target.emmitter.On("Event_Click", OnClickHighLight);
            target.emmitter.On("Event_Post_Logic", OnPostLogic);

            hlClickArea.click = true;

            PushScreen(guideHighLight, 20);
        }
        else
        {
            RemoveScreen("FTEHighLight", 20);
            guideHighLight = null;
        }

        if (step != null && step.highLightList.Count > 0)
        {
            UINode nodeToHL = null;
            foreach (string hlNode in step.highLightList)
            {
                // An entry such as A:B:C resolves top node A, then its child B, then B's child C;
                // a missing link leaves null and the entry is skipped.
                string[] path = hlNode.Split(':');
                nodeToHL = Facade.Instance.screensManager.GetUINode(path[0]);
                for (int i = 1; i < path.Length; ++i)
                {
                    if (nodeToHL != null)
                    {
                        nodeToHL = nodeToHL.GetUINode(path[i]);
                    }
                }
                if (!string.IsNullOrEmpty(step.highLighScreen))
                {
                    // When the step names a screen, this lookup replaces the path result and uses
                    // the whole entry string.
                    nodeToHL = Facade.Instance.screensManager.GetUINode(step.highLighScreen, hlNode);
                }

                if (nodeToHL != null)
                {
                    NodeSave save = new NodeSave();
                    save.node = nodeToHL;
                    save.layer = nodeToHL.layer;
                    nodeRecover.Add(save);
                    // The node is lifted to layer 20400 minus its frameLayer, e.g. frameLayer 400
                    // gives 20000; the old layer is saved first so ResetStep can restore it.
                    nodeToHL.layer = 20400 - nodeToHL.frameLayer;

                    // GetComponentsInChildren includes the node itself; each node whose click is
                    // on is switched off and recorded, so ResetStep re-enables just those.
                    UINode[] nodes = nodeToHL.gameObject.GetComponentsInChildren<UINode>();
                    for (int i = 0; i < nodes.Length; ++i)
                    {
                        UINode node = nodes[i];
                        if (node.click)
                        {
                            node.click = false;
                            save.disabled.Add(node);
                        }
                    }
                }
            }
        }
    }
    private void ShowDrag(FTEDrag drag)
    {
        if (drag != null)
        {
            // The arrow component receives the two node names given by the step, and the screen
            // joins the other overlays at layer 20.
            screenDrag = CreateScreen("FTEDrag");

            UINode dragArrowNode = screenDrag.GetUINode("ID_Arrow");
            UIFTEDragArrow target = dragArrowNode.gameObject.AddComponent<UIFTEDragArrow>();
            target.fromID = drag.dragFrom;
            target.targetID = drag.dragTarget;

            PushScreen(screenDrag, 20);
        }
        else
        {
            RemoveScreen("FTEDrag", 20);
            screenDrag = null;
        }
    }

    /// <summary>
    /// Linear search by stage id; null when config_ is unset or no stage matches.
    /// </summary>
    private FTEStage GetStage(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage r = null;
        foreach (FTEStage stage in config_.stages)
        {
            if (stage.id == id)
            {
                return stage;
            }
        }
        return null;
    }
    /// <summary>
    /// Finds a step by id inside one stage; null when the stage or the step is absent.
    /// </summary>
    private FTEStep GetStep(int id, int step)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = GetStage(id);
        if (stage == null)
        {
            return null;
        }
        foreach (FTEStep st in stage.steps)
        {
            if (st.id == step)
            {
                return st;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first undone step of the stage in list order, or null when the stage is unknown,
    /// marked done, or has no undone step. Callers read null as the stage being over; FinishStep
    /// sends completeFTE on it.
    /// </summary>
    public FTEStep GetNextStep(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = null;
        foreach (FTEStage st in config_.stages)
        {
            if (st.id == id)
            {
                stage = st;
                break;
            }
        }

        if (stage == null)
        {
            return null;
        }
        if (stage.done == true)
        {
            return null;
        }

        for (int j = 0; j < stage.steps.Count; ++j)
        {
            if (!stage.steps[j].done)
            {
                return stage.steps[j];
            }
        }
        return null;
    }

    /// <summary>
    /// Like GetNextStep, but every step passed on the way is marked done, and only an undone step
    /// with canContinue is returned. With stage 1 done up to step 120, it marks 130 done and
    /// returns 140.
    /// </summary>
    private FTEStep GetNextContinueStep(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = null;
        foreach (FTEStage st in config_.stages)
        {
            if (st.id == id)
            {
                stage = st;
                break;
            }
        }

        if (stage == null)
        {
            return null;
        }
        if (stage.done == true)
        {
            return null;
        }

        for (int j = 0; j < stage.steps.Count; ++j)
        {
            if (!stage.steps[j].done && stage.steps[j].canContinue)
            {
                return stage.steps[j];
            }
            // 不是continue的step，直接算完
            stage.steps[j].done = true;
        }
        return null;
    }

    /// <summary>
    /// Undoes what a step showed: removes every overlay screen, deletes the three step fields from
    /// the api endpoint, and restores saved layers and click flags.
    /// </summary>
    private void ResetStep()
    {
        ShowGiftCard(false);
        ShowMask(false);
        ShowGuide(null);
        ShowHighLight(null);
        ShowDrag(null);

        Facade.Instance.apiEndPoint.DelData("fteId");
        Facade.Instance.apiEndPoint.DelData("fteStep");
        Facade.Instance.apiEndPoint.DelData("fteStepCommit");

        // Nodes that now compare equal to null are skipped, as are their recorded children.
        foreach (NodeSave save in nodeRecover)
        {
            if (save.node != null)
            {
                save.node.layer = save.layer;
                foreach (UINode node in save.disabled)
                {
                    if (node != null)
                    {
                        node.click = true;
                    }
                }
            }
        }
        nodeRecover.Clear();
    }

    private void EnterStep(int stageID, FTEStep step)
    {
        // Both OnStateActive and OnFTEMsg can hit the step already shown, e.g. step 80 through
        // questexplore and FinishWalking; the repeat is ignored.
        if (currStageID_ == stageID && currStep_ == step)
        {
            return;
        }
        FTEMessageRecord.SetFTEStep(stageID, step.id);
        m_bInFTE = true;
        currStageID_ = stageID;
        currStep_ = step;
        // postStep_ follows the entered step so OnPostLogic can run its follow-up after FinishStep
        // has cleared currStep_.
        postStep_ = step;

        // Clearing first keeps overlays of two steps from stacking and restores nodes the previous
        // step lifted.
        ResetStep();

        ShowGiftCard(step.showGiftCard);
        ShowMask(step.showMask);
        ShowGuide(step);
        ShowHighLight(step);
        ShowDrag(step.drag);

        // Every needServer step is in stage 1, which matches the fixed fteId of 1; for other steps
        // the fields are deleted so no stale step data stays on the endpoint.
        if (step.needServer && !m_bOffline)
        {
            Facade.Instance.apiEndPoint.AddData("fteId", "1");
            Facade.Instance.apiEndPoint.AddData("fteStep", step.id.ToString());
            Facade.Instance.apiEndPoint.AddData("fteStepCommit", step.stepCommit.ToString());
        }
        else
        {
            Facade.Instance.apiEndPoint.DelData("fteId");
            Facade.Instance.apiEndPoint.DelData("fteStep");
            Facade.Instance.apiEndPoint.DelData("fteStepCommit");
        }

        // Steps with disableCellInParty turn off rigid bodies in the party editor while they are
        // current.
        GameStateEditParty.AddRigidbody(!step.disableCellInParty);

        // An autoFinish step ends as soon as its screens are set up, and its follow-up runs
        // immediately.
        if (step.autoFinish)
        {
            FinishStep(stageID, step.id);
            OnPostLogic();
        }
    }

    /// <summary>
    /// Builds an fteStep request with the stage and step, without retry, and sends it without a
    /// callback; it returns early when m_bOffline is false or no request is available.
    /// </summary>
    public void SendFTEBI(int id, int stepID)
    {
        if (!m_bOffline)
        {
            return;
        }

        FC.Net.Request request = GameState.GetRequest("fteStep");
        if (request == null)
        {
            return;
        }
        request.needRetry = false;
        request.AddData("fte", id);
        request.AddData("step", stepID);
        GameState.SendRequest(request, null);
    }

    /// <summary>
    /// The stage and step ids must exist in config_. Screens are reset before the step is marked
    /// done, and only then is the stage checked for remaining steps.
    /// </summary>
    private void FinishStep(int id, int stepID)
    {
        SendFTEBI(id, stepID);
        ResetStep();
        FTEStep step = GetStep(id, stepID);
        step.done = true;

        FTEStep nextStep = GetNextStep(id);
        // No undone step is left in this stage: the in-FTE flag drops, SendDSVersion is set, and
        // completeFTE carries the stage id, plus the chosen race when offline.
        if (nextStep == null)
        {
            m_bInFTE = false;
            Facade.Instance.SendDSVersion = true;
            // 整个FTE完成了
            FC.Net.Request request = GameState.GetRequest("completeFTE");
            request.AddData("fteId", id);
            if (m_bOffline)
            {
                request.AddData("race", m_nFTESelectRace);
            }
            GameState.SendRequest(request, null);

            // Online, the step record kept by FTEMessageRecord is flushed once the stage
            // completes.
            if (!m_bOffline)
            {
                FTEMessageRecord.Flush();
            }

			FTEStage stage = GetStage (id);
			// Completing stage 1 also notifies ThirdLoginMgr.
			if (stage != null && stage.id == 1) {
				ThirdLoginMgr.Instance.OnFinishFTE ();
			}
        }

        // postStep_ stays set so a caller can still run OnPostLogic afterwards, and party editor
        // rigid bodies are switched back on.
        currStageID_ = -1;
        currStep_ = null;

        GameStateEditParty.AddRigidbody(true);
    }

    /// <summary>
    /// Takes and clears postStep_, so a second call for the same step does nothing. gotoState wins
    /// over pushState, and postEvent is sent after either under FTE_Event, where OnFTEMsg can use
    /// it as the next step's trigger.
    /// </summary>
    private void OnPostLogic()
    {
        FTEStep step = postStep_;
        postStep_ = null;
        if (step != null && step.postStep != null)
        {
            if (!string.IsNullOrEmpty(step.postStep.gotoState))
            {
                GameState.GotoState(step.postStep.gotoState, step.postStep.param, step.postStep.clearState);
            }
            else if (!string.IsNullOrEmpty(step.postStep.pushState))
            {
                GameState.PushState(step.postStep.pushState, step.postStep.param);
            }
            if (!string.IsNullOrEmpty(step.postStep.postEvent))
            {
                SendEvent(FTE_Event, step.postStep.postEvent);
            }
        }
    }

    /// <summary>
    /// For each stage, enters its next undone step when that step waits on the activated state;
    /// steps waiting only on an event are left alone.
    /// </summary>
    private void OnStateActive(string stateID)
    {
        // 只需要检查激活的stage。
        for (int i = 0; i < config_.stages.Count; ++i)
        {
                FTEStage stage = config_.stages[i];
                FTEStep step = GetNextStep(stage.id);
                if (step != null && step.triggerState == stateID)
				{
                    EnterStep(stage.id, step);
                }
        }
    }
    /// <summary>
    /// Walks every stage, comparing the message text with the next step's finishEvent and then with
    /// the following step's triggerEvent.
    /// </summary>
    public void OnFTEMsg(object msg)
    {
		for (int i = 0; i < config_.stages.Count; ++i)
		{
			FTEStage stage = config_.stages[i];
			FTEStep step = GetNextStep(stage.id);
			// The finish check comes first and the next step is re-read afterwards, so one message
			// can end a step and start the following one that shares the name.
			if (step != null && step.finishEvent == msg.ToString())
			{
				FinishStep(stage.id, step.id);
			}

			step = GetNextStep(stage.id);
			if (step != null && step.triggerEvent == msg.ToString())
			{
				EnterStep(stage.id, step);
			}
		}
    }
    /// <summary>
    /// Steps that need the server ignore the click here and wait for fteStepFinish.
    /// </summary>
    private void OnClickHighLight()
    {
        if (!currStep_.needServer)
        {
            FinishStep(currStageID_, currStep_.id);
        }
    }

    /// <summary>
    /// Switches to online mode for accounts containing fte_ in any letter case. A race of 0 sends
    /// the player to StoryBoard and returns true, first turning SendDSVersion off when offline;
    /// otherwise it returns false.
    /// </summary>
    public bool ProcessBrokenFTE()
    {
        if (GameStateLogin.account.ToLower().Contains("fte_"))
        {
            m_bOffline = false;
        }
        // 已经走到选择Leader界面了。需要跳过FTE
        if (PlayerInfoUtil.race == 0)
        {
            if (m_bOffline)
            {
                Facade.Instance.SendDSVersion = false;
            }

            GameState.GotoState("StoryBoard");

            return true;
        }

        return false;
    }

    /// <summary>
    /// True while a step is active or stage 1 still has an undone step, so stage 1 counts as
    /// pending until its steps or its done flag are set.
    /// </summary>
    public static bool IsInFte
    {
        get
        {
            GameStateFTE state = Facade.Instance.stateManager.GetState(StateName) as GameStateFTE;
            bool bIsNotInFteState = (state.GetNextStep(1) == null);
            return m_bInFTE || !(bIsNotInFteState);
        }
    }

    /// <summary>
    /// True when the given stage still has an undone step and is not marked done.
    /// </summary>
    public static bool IsInFTEStep(int stageid)
    {
        GameStateFTE state = Facade.Instance.stateManager.GetState(StateName) as GameStateFTE;
        return state.GetNextStep(stageid) != null;
    }

    /// <summary>
    /// In the tutorial and in offline mode at once.
    /// </summary>
    public static bool IsOfflineFte {
        get {
            return IsInFte && m_bOffline;
        }
    }

    /// <summary>
    /// Reads just the stage's done flag, which here is set from fteStepData rather than by
    /// finishing steps; unknown ids give false.
    /// </summary>
    public bool IsStageComplete(int id)
    {
        FTEStage stage = GetStage(id);
        if (stage != null)
        {
            return stage.done;
        }
        return false;
    }
}
