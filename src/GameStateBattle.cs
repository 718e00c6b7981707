/*
 * Runs one battle from request to result. Static helpers send the battle requests, and OnNetEvent
 * takes each reply, records which kind of result screen follows, and enters this state with the
 * reply JSON. OnEnter and UpdateData put that JSON at the root of the "DataStore_Battle" store,
 * which every other step reads. They build the team panels, then load the scene and start
 * PlayBattle under the "Combat" coroutine tag. The battle ends either naturally or through the
 * skip button, and both paths go through OnSkip and FinishOnceBattle. That step starts another
 * wave, offers a revive, or shows the banner that OnSkipCoroutine follows with a result state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using FC;
using FC.DS;
using FC.Scene;
using FC.State;
using FC.UI;

public class GameStateBattle : GameState
{
    public new const string StateName = "Battle";
    public const string DataStore_Battle = "DataStore_Battle";
    /// <summary>
    /// Compared with the "bossSubType" value. A match marks a multi-wave boss, so a win may request
    /// the next wave and a loss leads to the revive prompt instead of the defeat banner.
    /// </summary>
    private const string WaveBossType = "5";
    /// <summary>
    /// Only used in OnSkipCoroutine, where a "normal" boss with this subtype goes to the guild
    /// summon boss result instead of the PVE result.
    /// </summary>
    private const string GuildSummonBossType = "4";
    /// <summary>
    /// Initialize subscribes to this event, and BattleServerErrorEvent leaves the state, but only
    /// while the state is shown.
    /// </summary>
    public const string BattleServerError = "BattleServerError";

    private UIScreen combatScreen_;
    /// <summary>
    /// Set in OnNetEvent before the state is entered. OnSkipCoroutine reads it two seconds after
    /// the banner to pick the next state.
    /// </summary>
    private BattleResultType battleResultType;
    /// <summary>
    /// Becomes true when OnSkipCoroutine moves to a result state. While it is true, OnLeave and
    /// UpdateData do not restore the saved background music, so the victory or defeat music keeps
    /// playing.
    /// </summary>
    private bool showingResults;

    private UINode skipButton;

    /// <summary>
    /// These nodes are looked up at the end of LinkUITeamInfo and used only by PlaySkillDesc.
    /// </summary>
    private UINode skillPanel;
    private UITweenScale skillPanelTween;
    private UINode skillName;
    private UINode skillDesc;
    private UINode skillHead;
    private UIVehicle skillEffect;

    /// <summary>
    /// Slot i holds the panel link for squad_(i+1), or null when that squad is empty. OnFocusTeam
    /// depends on this index-to-squad match. In the boss case rivalTeam_ has a single entry.
    /// </summary>
    private List<UIDataLinkTeam> selfTeam_ = new List<UIDataLinkTeam>();
    private List<UIDataLinkTeam> rivalTeam_ = new List<UIDataLinkTeam>();

    public override string id { get { return StateName; } }


    public override void Initialize()
    {
        // The store is created once here. OnEnter and UpdateData replace its root with each new
        // battle reply.
        CreateDataStoreJson(DataStore_Battle);
        Facade.Instance.emitter.On<object>(BattleServerError, BattleServerErrorEvent);
    }

    public static void BattleFTE()
    {
        FC.Net.Request request = GetRequest("FTEBattle");
        SendRequest(request);
    }

    public static void BattlePVE(int battleID, string battleName = "bossBattle")
    {
        // In the offline first-time flow no request is sent, and messages are emitted locally
        // instead.
        if (GameStateFTE.IsOfflineFte)
        {
            GameStateFTE.EmitFTEMsgs(1, 120);
        }
        else
        {
            // The default name is "bossBattle". BossWaveBattle and the revive prompt pass
            // "guildBossBattle", and OnNetEvent handles that reply by restarting in place when the
            // state is already shown.
            FC.Net.Request request = GetRequest(battleName);
            request.AddData("battleId", battleID);
            SendRequest(request);
        }
    }

    public static void BattlePVP(string opponentPlayerID, string bigArenaID, string childArenaID)
    {
        FC.Net.Request request = GetRequest("arenaBattle");
        request.AddData("player", opponentPlayerID);
        request.AddData("bigArena", bigArenaID);
        request.AddData("childArena", childArenaID);
        SendRequest(request);
    }

    public static void BattleGuildMember(string opponentPlayerID)
    {
        FC.Net.Request request = GetRequest("guildMemberPK");
        request.AddData("to", opponentPlayerID);
        SendRequest(request);
    }

    public static void BattleCityEventGuildMember(string playerId, string eventId)
    {
        FC.Net.Request request = GetRequest("cityEventBattle");
        request.AddData("rival", playerId);
        request.AddData("eventId", eventId);
        SendRequest(request);
    }

    protected override void OnEnter(object data)
    {
        (GetDataStore(DataStore_Battle)).SetValue(string.Empty, data);
        // The scene loads inside a coroutine, and OnSceneStart then starts the battle. The screen
        // and panels below are built right after the load is started.
        Coroutines.Run(LoadScene(GameStateVersus.battleSceneName, OnSceneStart));

        combatScreen_ = CreateScreen("combat");
        PushScreen(combatScreen_, 10);

        skipButton = combatScreen_.GetUINode("ID_Skip");
        // A click runs the same finishing path that PlayBattle takes when the battle ends on its
        // own.
        UIEventListener.Get(skipButton.gameObject).onClick = OnSkip;

        showingResults = false;

        // Both calls read the store, so they need the SetValue above to have run first.
        SetBossWaveTip();
        LinkUITeamInfo();
    }

    protected override void OnShow()
    {
        SetMenuAndBackground();
    }

    /// <summary>
    /// Handles the controller's "EventCastSkill" event. When open is true, it fills the panel from
    /// triggerSkillId and the optional triggerCardId, looks up text under "skill.name." and
    /// "skill.desc." plus the id, plays the scale tween forward with a sound, and puts an instance
    /// of the skill's VFX into skillEffect. When open is false, it only plays the tween back and
    /// hides the effect.
    /// </summary>
    private void PlaySkillDesc(JObject skill, bool open)
    {
        if (open)
        {
            string skillID = skill["triggerSkillId"].ToString();
            object cardID = skill["triggerCardId"];
            // With no card id the portrait is hidden and only the name and description are shown.
            if (cardID != null)
            {
                skillHead.gameObject.SetActive(true);
                UIDataLinkPortrait link = UIDataLinkPortrait.Link(skillHead, string.Empty, string.Empty, -1);
                link.SetCardID(Util.ParseInt(cardID));
            }
            else
            {
                skillHead.gameObject.SetActive(false);
            }

            skillName.SetData(StringUtil.GetString("skill.name." + skillID));
            skillDesc.SetData(StringUtil.GetString("skill.desc." + skillID));

            skillPanelTween.Play(true);
            SoundHelper.PlaySFX("SFX/Battle/SkillDesc/Show");

            // If the skill has no VFX, or the effect cannot be found, the panel still shows. A
            // missing effect only logs an error.
            SkillVO skillVO = GDSUtil.getSkill(skillID);
            if (skillVO != null)
            {
                string vfx = skillVO.VFX;
                if (!string.IsNullOrEmpty(vfx))
                {
                    UnityEngine.GameObject obj = BattleController.effectSet.GetEffect(vfx);
                    if (obj != null)
                    {
                        UnityEngine.GameObject gameObj = UnityEngine.Object.Instantiate(obj) as UnityEngine.GameObject;
                        Assets.FixupEditorMaterials(gameObj);
                        skillEffect.gameObject.SetActive(true);
                        skillEffect.instance = gameObj;
                    }
                    else
                    {
                        Debug.LogError("can not find effect vfx " + vfx);
                    }
                }
            }
        }
        else
        {
            skillPanelTween.Play(false);
            skillEffect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles "EventFocus". Only the link matching both the side and the squad is activated, and
    /// all other links are switched off. For example, "rival" with "squad_2" activates only
    /// rivalTeam_[1]. Null slots are skipped.
    /// </summary>
    private void OnFocusTeam(string side, string teamID)
    {
        for (int i = 0; i < selfTeam_.Count; i++)
        {
            if (selfTeam_[i] != null)
            {
                selfTeam_[i].SetActive(side == "self" && teamID == ("squad_" + (i + 1)));
            }
        }

        for (int i = 0; i < rivalTeam_.Count; i++)
        {
            if (rivalTeam_[i] != null)
            {
                rivalTeam_[i].SetActive(side == "rival" && teamID == ("squad_" + (i + 1)));
            }
        }
    }

    /// <summary>
    /// Lays each side's non-empty squads into the last panel slots and keeps squad order. Example:
    /// squads 1 and 3 have cards and squad 2 has none, so selfNum is 2 and the index starts at 2.
    /// Squad_1 goes to ID_Left_Team2, squad_2 gets a null slot, squad_3 goes to ID_Left_Team3, and
    /// ID_Left_Team1 is hidden.
    /// </summary>
    private void LinkUITeamInfo()
    {
        JObject root = GetDataStore(DataStore_Battle).GetValue(string.Empty) as JObject;

        selfTeam_.Clear();
        rivalTeam_.Clear();

        int[] selfNums = new int[3];
        int selfNum = 0;
        for (int i = 1; i <= 3; i++)
        {
            var Chero = root.SelectToken("battle.selfSquads.squad_" + i + ".cards");
            if (Chero != null)
            {
                // The "cards" token is read as a JArray, and its length decides whether the squad
                // counts.
                selfNums[i - 1] = (Chero as JArray).Count;
                if (selfNums[i - 1] > 0)
                {
                    selfNum++;
                }
            }
        }

        // This is the first slot to use, so that selfNum squads end exactly at slot 3. With one
        // squad it starts at 3.
        int selfIndex = 3 - selfNum + 1;
        for (int i = 1; i <= 3; i++)
        {
            if (selfNums[i - 1] > 0 && selfIndex <= 3)
            {
                UINode teamNode = combatScreen_.GetUINode("ID_Left_Team" + selfIndex);
                selfIndex++;

                UIDataLinkTeam link = UIDataLinkTeam.Link(teamNode, DataStore_Battle, "battle.selfSquads.squad_" + i, i, false);
                selfTeam_.Add(link);
            }
            else
            {
                selfTeam_.Add(null);
            }

            // Hides the leading slots that no squad fills. On the left side, slots are only hidden
            // here, never re-shown.
            if (i <= 3 - selfNum)
            {
                combatScreen_.GetUINode("ID_Left_Team" + i).gameObject.SetActive(false);
            }
        }

        UINode nodeBoss = combatScreen_.GetUINode("ID_Boss_Team");
        UINode nodeRival = combatScreen_.GetUINode("ID_Right_Team");
        nodeBoss.gameObject.SetActive(false);
        nodeRival.gameObject.SetActive(false);

        // A "normal" boss uses the single boss panel, linked to rivalSquads.squad_1 with the last
        // argument true. Any other battle lays out the rival side the same way as the self side.
        if (root.Property("bossType") != null && root["bossType"].ToString() == "normal")
        {
            nodeBoss.gameObject.SetActive(true);
            UIDataLinkTeam linkTemp = UIDataLinkTeam.Link(nodeBoss, DataStore_Battle, "battle.rivalSquads.squad_1", 1, true);
            rivalTeam_.Add(linkTemp);
        }
        else
        {
            nodeRival.gameObject.SetActive(true);
            // selfNums is reused for the rival side and cleared first, so a slot with no "cards"
            // counts as empty.
            Array.Clear(selfNums, 0, selfNums.Length);
            selfNum = 0;
            for (int i = 1; i <= 3; i++)
            {
                var Chero = root.SelectToken("battle.rivalSquads.squad_" + i + ".cards");
                if (Chero != null)
                {
                    selfNums[i - 1] = (Chero as JArray).Count;
                    if (selfNums[i - 1] > 0)
                    {
                        selfNum++;
                    }
                }
            }

            selfIndex = 3 - selfNum + 1;
            for (int i = 1; i <= 3; i++)
            {
                if (selfNums[i - 1] > 0 && selfIndex <= 3)
                {
                    UINode teamNode = combatScreen_.GetUINode("ID_Right_Team" + selfIndex);
                    selfIndex++;

                    UIDataLinkTeam link = UIDataLinkTeam.Link(teamNode, DataStore_Battle, "battle.rivalSquads.squad_" + i, i, false);
                    rivalTeam_.Add(link);
                }
                else
                {
                    rivalTeam_.Add(null);
                }

                // Unlike the left side, right slots are also set active, so a slot hidden by an
                // earlier layout comes back.
                if (i <= 3 - selfNum)
                {
                    combatScreen_.GetUINode("ID_Right_Team" + i).gameObject.SetActive(false);
                }
                else
                {
                    combatScreen_.GetUINode("ID_Right_Team" + i).gameObject.SetActive(true);
                }
            }
        }

        skillPanel = combatScreen_.GetUINode("ID_SkillPanel");
        skillPanelTween = skillPanel.GetComponent<UITweenScale>();
        // The panel starts collapsed with a height scale of 0, and the 0.2 second tween in
        // PlaySkillDesc expands it.
        skillPanelTween.duration = 0.2f;
        skillName = combatScreen_.GetUINode("ID_SkillName");
        skillDesc = combatScreen_.GetUINode("ID_SkillDesc");
        skillHead = combatScreen_.GetUINode("ID_headImg");
        skillPanel.scaleSize = new UnityEngine.Vector2(1, 0);
        skillEffect = combatScreen_.GetUINode("ID_SkillEffect") as UIVehicle;
    }

    /// <summary>
    /// Restores the saved music, with argument 3, unless a result state now owns the music. It then
    /// unloads the scene and drops the panel links. Stopping the "Combat" tag ends any battle
    /// coroutine still running.
    /// </summary>
    protected override void OnLeave()
    {
        if (!showingResults)
        {
            SoundHelper.PlaySavedBG(3f);
        }

        UnloadScene(GameStateVersus.battleSceneName);

        selfTeam_.Clear();
        rivalTeam_.Clear();

        skipButton = null;

        ClearScreens();
        Coroutines.Stop("Combat");
    }

    protected override void OnPaused()
    {
    }

    private void SetMenuAndBackground()
    {
        DisableState("menu");
        DisableState("Background");
    }

    /// <summary>
    /// Claims the battle reply ids and records which result flow follows. The "guildMemberPK" reply
    /// uses None, so OnSkipCoroutine simply pops back. Every handled id returns true. Other ids
    /// return false and are left for other states.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "guildMemberPK":
                battleResultType = BattleResultType.None;
                GotoState(StateName, data, false);
                return true;
            case "battle":
            case "bossBattle":
            case "questBossBattle":
                battleResultType = BattleResultType.PVE;
                GotoState(StateName, data, false);
                return true;
            // This is the reply to a next-wave or revive request. While the state is shown,
            // UpdateData restarts the battle without leaving the state.
            case "guildBossBattle":
                battleResultType = BattleResultType.PVE;
                // 修改重复战斗
                if (isShow)
                {
                    UpdateData(data);
                }
                else
                {
                    GotoState(StateName, data, false);
                }
                return true;
            case "arenaBattle":
            case "cityEventBattle":
                battleResultType = BattleResultType.PVP;
                GotoState(StateName, data, false);
                return true;
        }

        return false;
    }

    private void OnSceneStart(SceneController sc)
    {
        Debug.Log("Loading battle scene ok");

        // Tagging the coroutine "Combat" lets OnSkip, OnLeave and UpdateData stop the running
        // battle.
        Coroutines.Run(PlayBattle(sc), "Combat");
    }

    /// <summary>
    /// Waits one frame, then reuses or adds a BattleController and initializes it with the store.
    /// It subscribes the refresh, skill and focus events to this state's handlers, then runs the
    /// controller's own battle under the same tag. Once that battle finishes, OnSkip runs the same
    /// end path as a skip click.
    /// </summary>
    private IEnumerator PlayBattle(SceneController sc)
    {
        yield return null;

        var bc = sc.gameObject.GetComponent<BattleController>();
        if (bc == null)
        {
            bc = sc.gameObject.AddComponent<BattleController>();
        }
        bc.InitBattle(sc, GetDataStore(DataStore_Battle) as DataStoreJson);
        bc.actions.On("EventRefresh", RefreshDataStore);
        bc.actions.On<JObject, bool>("EventCastSkill", PlaySkillDesc);
        bc.actions.On<string, string>("EventFocus", OnFocusTeam);
        yield return Coroutines.Run(bc.PlayBattle(), "Combat");

        OnSkip(null);
    }

    private void RefreshDataStore()
    {
        // Tells everything linked to the store to redraw after the controller has changed it.
        GetDataStore(DataStore_Battle).NotifyChanged(null);
    }

    /// <summary>
    /// The battle winner decides the next step, where 1 counts as a win. A win against a wave boss
    /// with curWave below maxWave (for example 2 of 3) requests the next wave, and any other win
    /// shows victory. A loss against a wave boss offers a revive, and any other loss shows defeat.
    /// </summary>
    private void FinishOnceBattle()
    {
        DataStore ds = GetDataStore(DataStore_Battle);
        int winner = ds.GetValue<int>("battle.winner");
        string bossSubType = ds.GetValue<string>("bossSubType");
        bool isWaveBoss = false;
        if (!string.IsNullOrEmpty(bossSubType))
        {
            isWaveBoss = bossSubType.Equals(WaveBossType);
        }

        if (winner == 1)
        {
            if (isWaveBoss && ds.GetValue<int>("curWave") < ds.GetValue<int>("maxWave"))
            {
                BossWaveBattle();
            }
            else
            {
                ShowBattleVictory(true);
            }
        }
        else
        {
            if (isWaveBoss)
            {
                PlayerRevive();
            }
            else
            {
                ShowBattleVictory(false);
            }
        }
    }

    /// <summary>
    /// Pushes a mask and then the result banner on layer 10 and switches the music. OnSkipCoroutine
    /// then follows up after two seconds.
    /// </summary>
    private void ShowBattleVictory(bool victory)
    {
        UIScreen content = CreateScreen("CombatResult");
        UINode nodeBg = content.GetUINode("ID_ResultBG");
        UINode nodeLabel = content.GetUINode("ID_ResultText");

        string soundFile = string.Empty;
        if (victory)
        {
            nodeBg.SetData("victory");
            nodeLabel.SetData(StringUtil.GetString("pve.result.victory"));
            nodeLabel.colorName = "general";
            soundFile = "MUS/Battle/Victory";
        }
        else
        {
            nodeBg.SetData("defeat");
            nodeLabel.SetData(StringUtil.GetString("pve.result.defeated"));
            nodeLabel.colorName = "drak";
            soundFile = "MUS/Battle/Defeat";
        }

        UIScreen bg = CreateScreen("ScreenMask");
        PushScreen(bg, 10);

        SoundHelper.PlayBG(soundFile, true);

        PushScreen(content, 10);

        Coroutines.Run(OnSkipCoroutine());
    }

    private void OnSkip(UnityEngine.GameObject obj)
    {
        if (skipButton != null)
        {
            // Hides the skip button's parent before the battle coroutines are stopped and the
            // result is resolved.
            skipButton.gameObject.transform.parent.gameObject.SetActive(false);
        }
        Coroutines.Stop("Combat");
        FinishOnceBattle();
    }

    /// <summary>
    /// Routes by battleResultType. None pops the state, and PVP goes to "PVPResult". For PVE, a
    /// non-"npc" boss goes to the guild summon boss result when it is "normal" with subtype 4 or 5,
    /// and to "PVEResult" otherwise. An "npc" boss goes to the guild summon result only for the
    /// wave subtype and pops otherwise.
    /// </summary>
    private IEnumerator OnSkipCoroutine()
    {
        yield return new UnityEngine.WaitForSeconds(2f);

        switch (battleResultType)
        {
            case BattleResultType.None:
                PopState();
                break;
            case BattleResultType.PVE:
                DataStore ds = GetDataStore(DataStore_Battle);
                string bossTypeStr = ds.GetValue<string>("bossType");
                string bossSubType = ds.GetValue<string>("bossSubType");
                // 判定是不是守军
                if (bossTypeStr != "npc")
                {
                    // Set before changing state, so that OnLeave keeps the result music.
                    showingResults = true;
                    if ((bossTypeStr == "normal" && bossSubType == GuildSummonBossType) ||
                        (bossTypeStr == "normal" && bossSubType == WaveBossType))
                    {
                        GotoState("GuildSummonBossResult", null, false);
                    }
                    else
                    {
                        GotoState("PVEResult", null, false);
                    }
                    
                }
                else
                {
                    // 守军战斗 && 公会召唤BOSS
                    if (bossSubType == WaveBossType)
                    {
                        showingResults = true;
                        GotoState("GuildSummonBossResult", null, false);
                    }
                    else
                    {
                        PopState();
                    }
                }
                break;
            case BattleResultType.PVP:
                showingResults = true;
                GotoState("PVPResult", null, false);
                break;
        }
    }

    /// <summary>
    /// Restarts the battle inside the current state for a repeated guild boss battle. It stops the
    /// running combat, replaces the store root, and restarts on the loaded scene or loads it again.
    /// It then resets showingResults, rebuilds the wave tip and panels, and shows the skip button
    /// again.
    /// </summary>
    private void UpdateData(object data)
    {
        if (!showingResults)
        {
            SoundHelper.PlaySavedBG(3f);
        }
        Coroutines.Stop("Combat");
        (GetDataStore(DataStore_Battle)).SetValue(string.Empty, data);
        UnityEngine.GameObject gameObject = GetScene(GameStateVersus.battleSceneName);
        if (gameObject != null)
        {
            SceneController sc = gameObject.GetComponent<SceneController>();
            if (sc != null)
            {
                OnSceneStart(sc);
            }
        }
        else
        {
            Coroutines.Run(LoadScene(GameStateVersus.battleSceneName, OnSceneStart));
        }
        showingResults = false;

        SetBossWaveTip();
        LinkUITeamInfo();
        if (skipButton != null)
            skipButton.gameObject.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Example: curWave "2" and maxWave "3" give the counter "2 / 3" through the "boss.wave"
    /// string. The pop-in tip only replays when its new text differs from what the label already
    /// shows. Replaying the same wave, as after a revive, leaves the tip hidden.
    /// </summary>
    private void SetBossWaveTip()
    {
        DataStore ds = GetDataStore(DataStore_Battle);
        string bossSubType = ds.GetValue<string>("bossSubType");
        bool isWaveBoss = false;
        if (!string.IsNullOrEmpty(bossSubType))
        {
            isWaveBoss = bossSubType.Equals(WaveBossType);
        }

        if (isWaveBoss)
        {
            string curWave = ds.GetValue<string>("curWave");
            string maxWave = ds.GetValue<string>("maxWave");
            combatScreen_.GetUINode("ID_Wave_Num").SetData(StringUtil.GetString("boss.wave", (curWave + " / " + maxWave)));

            bool play = true;
            UILabel currTipLabel = combatScreen_.GetUINode("ID_Wave_Tip") as UILabel;
            string tipStr = StringUtil.GetString("boss.wave", (" " + curWave));
            if (currTipLabel.text.Equals(tipStr))
            {
                play = false;
            }

            // Tip弹出效果
            combatScreen_.GetUINode("ID_Wave_Tip").SetData(tipStr);

            (combatScreen_.GetUINode("ID_Wave")).gameObject.SetActive(true);
            UnityEngine.GameObject go = combatScreen_.GetUINode("ID_Wave_Tip").parent.gameObject;

            if (play)
            {
                UITweenPosition position = go.GetComponent<UITweenPosition>();
                position.GetComponent<UITweenPosition>().tweenFactor = 0;
                position.GetComponent<UITweenPosition>().Play(true);
                // When the tween finishes, PlayTweenPosOnFinished waits 0.8 seconds and then hides
                // the tip panel.
                position.finishedFunction = PlayTweenPosOnFinished;
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
        else
        {
            (combatScreen_.GetUINode("ID_Wave")).gameObject.SetActive(false);
        }

    }

    private void PlayTweenPosOnFinished()
    {
        Coroutines.Run(PlayTweenFinished());
    }

    private IEnumerator PlayTweenFinished()
    {
        yield return new UnityEngine.WaitForSeconds(0.8f);

        UnityEngine.GameObject tipPanel = combatScreen_.GetUINode("ID_Wave_Tip").parent.gameObject;
        tipPanel.SetActive(false);
    }

    /// <summary>
    /// Waits, then keeps waiting until this state is on top before showing a mask and the item
    /// prompt. Yes replays the guild boss battle with the same battleId. Closing shows defeat.
    /// Otherwise the gem cost is (1 - owned) × sale price, for example 1 × 50 = 50. If the player's
    /// gems cover it, defeat is shown, and if not, the prompt returns after 6 seconds. The mask is
    /// removed in every branch.
    /// </summary>
    private IEnumerator ShowReviveTip(float waitTime = (float)2)
    {
        yield return new UnityEngine.WaitForSeconds(waitTime);
        while (!GetTopStateName().Equals(StateName))
        {
            yield return null;
        }

        DataStore ds = GetDataStore(DataStore_Battle);

        UIScreen bg = CreateScreen("ScreenMask");
        PushScreen(bg, 10);

        int itemId = 30;
        int itemCount = 1;

        UseItemConfirmingData ucd = new UseItemConfirmingData(itemId, string.Empty, itemCount, true,
            delegate(bool yes, bool clickClose)
            {
                if (yes)
                {
                    BattlePVE(ds.GetValue<int>("battleId"), "guildBossBattle");
                }
                else if (clickClose)
                {
                    ShowBattleVictory(false);
                }
                else
                {
                    ItemData itemData = ItemUtil.GetItemData(itemId);
                    // This is the number of items still missing. It is zero or negative once the
                    // player owns at least one.
                    int leftItemNum = itemCount - itemData.itemCount;
                    int needGems = leftItemNum * itemData.GetPriceSale();

                    DataStore gemsData = GetDataStore("playerinfo");
                    JObject playerInfo = gemsData.GetValue(string.Empty) as JObject;
                    int gems = playerInfo.Value<int>("gems");

                    if (gems >= needGems)
                    {
                        ShowBattleVictory(false);
                    }
                    else
                    {
                        Coroutines.Run(ShowReviveTip((float)6));
                    }
                }
                

                RemoveScreen("ScreenMask", 10);
            });
        ucd.guildBattleId = ds.GetValue<int>("battleId");
        ucd.guildWave = true;
        PushState("UserItemPrompt", ucd);
    }

    /// <summary>
    /// For each squad that has both a starting and a final HP, copies the final HP into the
    /// starting path, with a floor of 0 (so -40 becomes 0). Panels linked to those paths then show
    /// where the battle ended. After that it starts the revive prompt.
    /// </summary>
    private void PlayerRevive()
    {
        DataStore ds = GetDataStore(DataStore_Battle);

        JObject root = ds.GetValue(string.Empty) as JObject;

        for (int i = 1; i <= 3; i++)
        {
            var Chero = root.SelectToken("battle.selfSquads.squad_" + i + ".HP");
            if (Chero != null)
            {
                var ChPlayer = root.SelectToken("battle.finalSelfSquads.squad_" + i + ".HP");
                if (ChPlayer != null)
                {
                    int finalSelfHP = ds.GetValue<int>("battle.finalSelfSquads.squad_" + i + ".HP");
                    if (finalSelfHP < 0)
                    {
                        finalSelfHP = 0;
                    }
                    ds.SetValue("battle.selfSquads.squad_" + i + ".HP", finalSelfHP);
                }
            }

            var ChSelf = root.SelectToken("battle.rivalSquads.squad_" + i + ".HP");
            if (ChSelf != null)
            {
                var ChMonster = root.SelectToken("battle.finalRivalSquads.squad_" + i + ".HP");
                if (ChMonster != null)
                {
                    int finalRivalHP = ds.GetValue<int>("battle.finalRivalSquads.squad_" + i + ".HP");
                    if (finalRivalHP < 0)
                    {
                        finalRivalHP = 0;
                    }
                    ds.SetValue("battle.rivalSquads.squad_" + i + ".HP", finalRivalHP);
                }
            }
        }
        Coroutines.Run(ShowReviveTip());
    }

    private void BossWaveBattle()
    {
        DataStore ds = GetDataStore(DataStore_Battle);
        // Its reply comes back as "guildBossBattle", and OnNetEvent passes it to UpdateData while
        // this state is shown.
        BattlePVE(ds.GetValue<int>("battleId"), "guildBossBattle");
    }

    private void BattleServerErrorEvent(object errorData)
    {
        // An error that arrives while another state is shown is ignored.
        if (!isShow)
        {
            return;
        }
        PopState();
    }

    // 战斗奖励类型
    private enum BattleResultType
    {
        /// <summary>
        /// None ends by popping back without any result state.
        /// </summary>
        None,
        PVE,
        PVP,
    }
}
