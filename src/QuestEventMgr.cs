using System.Collections.Generic;
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The sequential command queue of the quest explore screen. What a move or an area entry brings
/// (the walk, the gold and exp fly-in, the events of the reply, city event coins and rewards) and
/// what a level-up brings (the level-up popup, then the point dialog) are queued as commands and
/// played one at a time, in the order they were pushed: a command starts only when the one before
/// it has finished, and each command finishes when its animation or popup calls ActionFinished
/// (ReleaseAction for each of the parallel resource animations). While commands are queued the
/// explore screen keeps its menu hidden; when the last one has finished, the screen is told
/// (QuestExplore.AllCommandFinished) and shows its menu again.
///
/// Order and finish rules:
/// - A command that acts on the explore screen runs only while the quest explore state (contex)
///   is the top state; the level-up and point commands also run when the player is not in a
///   quest at all. A command that cannot run yet waits, and starts when the explore state is
///   active again (its OnContinued calls TryRun, and every state that becomes the top one wakes
///   the queue).
/// - ActionFinished ends the running command only; called with nothing running (a battle that was
///   not a command) it does nothing. The next command, or the end of the queue, follows on the
///   next frame, so a popup that calls ActionFinished before or after its own PopState has left
///   the stack by then.
///
/// Events in a questMove / questEnter reply ("events": an array, or one object), each with a
/// "type":
/// - "dialog" {content}: the quest dialog with that text.
/// - "card" {card: {id, ...}}: the card found, shown big (the reply is kept in questmove_bak and
///   the card state reads events[i].card there); afterwards the card list is refreshed.
/// - "item" {items: [up to 3 common items {type, subType, count}]}: the items dropped, flying in
///   (the reply is kept in dropitembak).
/// - "res" {ap, bp, guildGold}: the stamina, mana and guild gold picked up.
/// - "battle" {battleId, bossId}: a battle against the area's monster.
/// - "boss" {bossId, battleId, cardId, guildStatus, rewards[]}: a quest boss appears (the whole
///   event is the boss popup's data).
/// - "rival" {uid}: a rival guild's player challenges the player (city events).
/// </summary>
public class QuestEventMgr
{
    private const string EVENT_DIALOG = "dialog";
    private const string EVENT_CARD = "card";
    private const string EVENT_ITEM = "item";
    private const string EVENT_RES = "res";
    private const string EVENT_BATTLE = "battle";
    private const string EVENT_BOSS = "boss";
    private const string EVENT_RIVAL = "rival";

    /// <summary>The stamina (AP) potion, offered when AP runs short.</summary>
    private const int ITEM_AP_POTION = 2;

    /// <summary>The mana (BP) potion.</summary>
    private const int ITEM_BP_POTION = 1;

    /// <summary>The level-up popup's store (GameStateLevelup keeps its payload there).</summary>
    private const string DataStore_LevelUp = "ds_levelup";

    /// <summary>One queued step: what it does when it starts and when it has finished.</summary>
    private class Command
    {
        public string name;
        public bool needsContext;
        public bool started;
        public FC.Action run;
        public FC.Action finished;
    }

    private static QuestEventMgr instance_;

    /// <summary>The masks ShowMask put up, per screen group, last on top.</summary>
    private static Dictionary<int, List<UIScreen>> masks_ = new Dictionary<int, List<UIScreen>>();

    /// <summary>The quest explore state the commands act on (it sets itself when entered).</summary>
    public QuestExplore contex;

    private List<Command> commands_ = new List<Command>();
    private Command running_;
    private int releases_;
    private bool continueScheduled_;
    private bool drainPending_;
    private EventEmitter hookedEmitter_;

    public static QuestEventMgr Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new QuestEventMgr();
            }
            instance_.Hook();
            return instance_;
        }
    }

    #region Queue

    /// <summary>True while any command is queued or running.</summary>
    public bool HasCommand()
    {
        return commands_.Count > 0;
    }

    /// <summary>True when a queued command has not been started yet.</summary>
    public bool HasNoRunCommand()
    {
        return commands_.Count > (running_ != null ? 1 : 0);
    }

    /// <summary>
    /// Starts the first queued command unless one is running or the stage is not free for it (see
    /// the class notes). A command that needs the explore screen when that state has left is
    /// dropped.
    /// </summary>
    public void TryRun()
    {
        while (running_ == null && commands_.Count > 0)
        {
            Command head = commands_[0];
            if (head.needsContext && !ContextInStack())
            {
                FC.Debug.LogWarning("QuestEventMgr: dropped '{0}', the quest explore screen has gone", head.name);
                commands_.RemoveAt(0);
                continue;
            }
            if (!StageFree(head))
            {
                return;
            }
            Start(head);
            return;
        }
    }

    /// <summary>
    /// The running command has finished: it leaves the queue, and the next one (or the end of the
    /// queue) follows on the next frame. Nothing happens when no command is running.
    /// </summary>
    public void ActionFinished()
    {
        Command done = running_;
        if (done == null)
        {
            return;
        }
        running_ = null;
        releases_ = 0;
        commands_.Remove(done);
        drainPending_ = true;
        if (done.finished != null)
        {
            try
            {
                done.finished();
            }
            catch (System.Exception e)
            {
                FC.Debug.LogError("QuestEventMgr: '{0}' failed to finish: {1}", done.name, e);
            }
        }
        ScheduleContinue();
    }

    /// <summary>
    /// One of the parallel animations of the running command (the resources picked up) has ended;
    /// the command finishes with the last of them.
    /// </summary>
    public void ReleaseAction()
    {
        if (running_ == null)
        {
            return;
        }
        releases_--;
        if (releases_ <= 0)
        {
            ActionFinished();
        }
    }

    /// <summary>Forgets every queued command, the running one too (the explore screen enters or leaves).</summary>
    public void ClearCommandList()
    {
        commands_.Clear();
        running_ = null;
        releases_ = 0;
        drainPending_ = false;
    }

    private void Push(string name, bool needsContext, FC.Action run, FC.Action finished)
    {
        Command command = new Command();
        command.name = name;
        command.needsContext = needsContext;
        command.run = run;
        command.finished = finished;
        commands_.Add(command);
    }

    private void Start(Command command)
    {
        running_ = command;
        command.started = true;
        releases_ = 0;
        try
        {
            command.run();
        }
        catch (System.Exception e)
        {
            // A command that cannot play must not hold up the ones behind it.
            FC.Debug.LogError("QuestEventMgr: '{0}' failed: {1}", command.name, e);
            if (running_ == command)
            {
                ActionFinished();
            }
        }
    }

    private void ScheduleContinue()
    {
        if (continueScheduled_)
        {
            return;
        }
        continueScheduled_ = true;
        Coroutines.NextFrame(Continue);
    }

    private void Continue()
    {
        continueScheduled_ = false;
        if (running_ != null)
        {
            return;
        }
        if (commands_.Count > 0)
        {
            TryRun();
            return;
        }
        if (drainPending_)
        {
            drainPending_ = false;
            if (contex != null && ContextInStack())
            {
                contex.AllCommandFinished();
            }
        }
    }

    /// <summary>
    /// Whether the command may start now: the explore screen is on top, or, for a command that
    /// does not need it, the player is not in a quest.
    /// </summary>
    private bool StageFree(Command command)
    {
        StateManager manager = Facade.Instance.stateManager;
        if (manager == null)
        {
            return false;
        }
        if (contex == null)
        {
            return !command.needsContext;
        }
        if (manager.GetTopStateName() == contex.id)
        {
            return true;
        }
        return !command.needsContext && !manager.IsStateInStack(contex.id);
    }

    private bool ContextInStack()
    {
        StateManager manager = Facade.Instance.stateManager;
        return contex != null && manager != null && manager.IsStateInStack(contex.id);
    }

    /// <summary>Wakes the queue whenever a state becomes the top one (a popup over the explore screen closed).</summary>
    private void Hook()
    {
        StateManager manager = Facade.Instance.stateManager;
        if (manager == null || manager.emitter == hookedEmitter_)
        {
            return;
        }
        hookedEmitter_ = manager.emitter;
        hookedEmitter_.On<string>("EventStateActive", OnStateActive);
    }

    private void OnStateActive(string id)
    {
        if (commands_.Count > 0)
        {
            TryRun();
        }
    }

    #endregion

    #region Commands

    /// <summary>The explore walk of a move (pushed when the move starts, before its reply).</summary>
    public void PushSceneMoveCommand()
    {
        Push("move", true, delegate { contex.MoveScene(); }, null);
        TryRun();
    }

    /// <summary>The exp and gold of a move flying into the info panel; nothing to show, nothing queued.</summary>
    public void PushCommandMoveGoldAndExp(int exp, int gold)
    {
        if (exp <= 0 && gold <= 0)
        {
            return;
        }
        Push("goldexp", true, delegate { contex.MoveGoldExp(exp, gold); }, null);
        TryRun();
    }

    /// <summary>The city event coins won by a move flying to the score.</summary>
    public void PushCityEventCoin(int coinNum, int coinId)
    {
        Push("citycoin", true, delegate { contex.MoveCityEventCoin(coinNum, coinId); }, null);
        TryRun();
    }

    /// <summary>The city event reward reached by a move (its popup).</summary>
    public void PushCityEventNextReward(JToken data)
    {
        Push("cityreward", true, delegate { contex.OpenCityEventNextReward(data); }, null);
        TryRun();
    }

    /// <summary>
    /// The level-up popup with this level-up's payload. Queued before the point command, so the
    /// popup shows before point allocation.
    /// </summary>
    public void PushLevelUpCommand(JToken data)
    {
        Push("levelup", false, delegate
        {
            if (data != null)
            {
                DataStore ds = GameState.GetDataStore(DataStore_LevelUp);
                if (ds != null)
                {
                    ds.SetValue(string.Empty, data);
                }
            }
            if (contex != null)
            {
                contex.LevelUp();
            }
            else
            {
                GameState.PushState(GameStateLevelup.StateName, null);
            }
        }, null);
        TryRun();
    }

    /// <summary>The point dialog; skipped when no free points are left by the time it comes up.</summary>
    public void PushApplyPointCommand(object data)
    {
        Push("applypoint", false, delegate
        {
            if (PlayerInfoUtil.points <= 0)
            {
                ActionFinished();
                return;
            }
            if (contex != null)
            {
                contex.ApplyPoint();
            }
            else
            {
                GameState.PushState(PointApplyState.StateName, data);
            }
        }, null);
        TryRun();
    }

    /// <summary>
    /// Queues a command for each event of a reply, in their order (see the class notes), on the
    /// explore state given. runNow starts the queue at once when nothing runs; without it the
    /// commands wait for TryRun. isInGuild goes to the boss popup.
    /// </summary>
    public void ParseAction(JToken events, QuestExplore context, bool runNow, bool isInGuild)
    {
        if (context != null)
        {
            contex = context;
        }
        if (events == null)
        {
            return;
        }
        List<JToken> list = new List<JToken>();
        if (events is JArray)
        {
            foreach (JToken evt in (JArray)events)
            {
                list.Add(evt);
            }
        }
        else if (events is JObject)
        {
            list.Add(events);
        }
        foreach (JToken evt in list)
        {
            JObject obj = evt as JObject;
            if (obj != null)
            {
                ParseEvent(obj, isInGuild);
            }
        }
        if (runNow)
        {
            TryRun();
        }
    }

    private void ParseEvent(JObject evt, bool isInGuild)
    {
        string type = evt.Value<string>("type");
        switch (type)
        {
            case EVENT_DIALOG:
                {
                    string content = evt.Value<string>("content");
                    if (!string.IsNullOrEmpty(content))
                    {
                        Push(type, true, delegate { contex.OpenDialog(content); }, null);
                    }
                }
                break;
            case EVENT_CARD:
                if (evt["card"] != null && evt["card"].Type == JTokenType.Object)
                {
                    string path = evt.Path + ".card";
                    Push(type, true, delegate
                    {
                        KeepReply(evt, CardRewardState.DataStore_MoveBak, contex.CopyQuestMove);
                        contex.OpenCardState(path);
                    }, delegate { contex.OnShowCardFinish(); });
                }
                break;
            case EVENT_ITEM:
                {
                    JArray items = evt["items"] as JArray;
                    if (items != null && items.Count > 0)
                    {
                        string[] paths = new string[3];
                        for (int i = 0; i < paths.Length; i++)
                        {
                            paths[i] = i < items.Count ? evt.Path + ".items[" + i + "]" : string.Empty;
                        }
                        Push(type, true, delegate
                        {
                            KeepReply(evt, QuestExplore.DataStore_DropItemBak, contex.CopyForDropItem);
                            contex.ShowDropItems(paths[0], paths[1], paths[2]);
                        }, null);
                    }
                }
                break;
            case EVENT_RES:
                {
                    int ap = IntOf(evt, "ap");
                    int bp = IntOf(evt, "bp");
                    int guildGold = IntOf(evt, "guildGold");
                    // One release per panel that plays; the command ends with the last of them.
                    int panels = (ap > 0 ? 1 : 0) + (bp > 0 ? 1 : 0) + (guildGold > 0 ? 1 : 0);
                    if (panels > 0)
                    {
                        Push(type, true, delegate
                        {
                            releases_ = panels;
                            contex.ShowRes(ap, bp, guildGold);
                        }, null);
                    }
                }
                break;
            case EVENT_BATTLE:
                {
                    int battleId = IntOf(evt, "battleId");
                    int bossId = IntOf(evt, "bossId");
                    // The battle ends the command when the explore screen continues after it.
                    Push(type, true, delegate { contex.OpenBattle(battleId, bossId); }, null);
                }
                break;
            case EVENT_BOSS:
                Push(type, true, delegate { contex.OpenQuestBossDialog(isInGuild, evt); }, null);
                break;
            case EVENT_RIVAL:
                Push(type, true, delegate { contex.BattleRival(evt); }, null);
                break;
            default:
                FC.Debug.LogWarning("QuestEventMgr: unknown quest event '{0}'", type);
                break;
        }
    }

    /// <summary>
    /// Keeps the reply an event came in (a card or the items read from it by path) in the store
    /// the popup reads: a move reply is the questMove store's data, which the explore screen
    /// copies; another reply (an area entry) is copied as it is.
    /// </summary>
    private static void KeepReply(JToken evt, string storeId, FC.Action copyMove)
    {
        JToken reply = evt.Root;
        DataStore move = GameState.GetDataStore(QuestExplore.DataStore_QuestMove);
        if (move != null && object.ReferenceEquals(move.GetValue(string.Empty), reply))
        {
            copyMove();
            return;
        }
        DataStore ds = GameState.GetDataStore(storeId);
        if (ds != null)
        {
            ds.SetValue(string.Empty, reply);
        }
    }

    private static int IntOf(JObject obj, string key)
    {
        JToken value = obj[key];
        if (value == null || value.Type == JTokenType.Null)
        {
            return 0;
        }
        int result;
        return int.TryParse(value.ToString(), out result) ? result : 0;
    }

    #endregion

    #region Stamina, mana and dialogs

    /// <summary>
    /// The stamina bar was touched: below the maximum it offers a stamina potion, at the maximum
    /// it says so. Ignored while the explore screen plays its commands.
    /// </summary>
    public void OnClickAp(GameObject go)
    {
        if (BusyExploring())
        {
            return;
        }
        if (PlayerInfoUtil.curRealTimeAP < PlayerInfoUtil.maxAP)
        {
            ShowUseItem(ITEM_AP_POTION);
        }
        else
        {
            OpenConfiromDialog("chrome.stamina.confirmation");
        }
    }

    /// <summary>The mana bar was touched (as OnClickAp, with the mana potion).</summary>
    public void OnClickBp(GameObject go)
    {
        if (BusyExploring())
        {
            return;
        }
        if (PlayerInfoUtil.curRealTimeBP < PlayerInfoUtil.maxBP)
        {
            ShowUseItem(ITEM_BP_POTION);
        }
        else
        {
            OpenConfiromDialog("chrome.mana.confirmation");
        }
    }

    /// <summary>Not enough stamina for the move: offers a stamina potion.</summary>
    public void ShowUseAp()
    {
        ShowUseItem(ITEM_AP_POTION);
    }

    /// <summary>An information dialog with the text of that string key and an OK button.</summary>
    public static void OpenConfiromDialog(string key)
    {
        ConfirmDialogeData data = new ConfirmDialogeData(StringUtil.GetString(key), string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
        GameState.PushState("confirmDialoge", data);
    }

    private static void ShowUseItem(int itemId)
    {
        UseItemConfirmingData data = new UseItemConfirmingData(itemId, string.Empty, 1, true, null);
        GameState.PushState(GameStateUserItemPrompt.StateName, data);
    }

    private bool BusyExploring()
    {
        StateManager manager = Facade.Instance.stateManager;
        return HasCommand() && contex != null && manager != null && manager.GetTopStateName() == contex.id;
    }

    #endregion

    #region Mask

    /// <summary>
    /// Shows (or takes away again) the screen mask that keeps touches off what lies under a
    /// popup, in that screen group. The mask goes under the screen of the state on top when that
    /// screen is already in the group (a popup that pushed its screen first), otherwise on top
    /// of the group, under the screen pushed next. Each show is undone by one hide.
    /// </summary>
    public static void ShowMask(bool show, int layer)
    {
        ScreensManager screens = Facade.Instance.screensManager;
        if (screens == null)
        {
            return;
        }
        List<UIScreen> shown;
        if (!masks_.TryGetValue(layer, out shown))
        {
            shown = new List<UIScreen>();
            masks_[layer] = shown;
        }
        shown.RemoveAll(delegate(UIScreen s) { return s == null; });
        if (!show)
        {
            if (shown.Count > 0)
            {
                UIScreen last = shown[shown.Count - 1];
                shown.RemoveAt(shown.Count - 1);
                screens.DestroyScreen(last);
            }
            return;
        }
        UIScreen mask = screens.CreateScreen(UIConsts.Name.ScreenMask);
        if (mask == null)
        {
            return;
        }
        UIScreen popup = TopStateScreen(screens, layer);
        screens.PushScreen(mask, layer);
        if (popup != null)
        {
            screens.PushScreen(popup, layer);
        }
        shown.Add(mask);
    }

    /// <summary>The screen of the state on top (named as the state), when it shows in that group.</summary>
    private static UIScreen TopStateScreen(ScreensManager screens, int layer)
    {
        StateManager manager = Facade.Instance.stateManager;
        if (manager == null)
        {
            return null;
        }
        string top = manager.GetTopStateName();
        if (string.IsNullOrEmpty(top))
        {
            return null;
        }
        foreach (UIScreen screen in screens.VisibleScreens())
        {
            if (screen.id == top && screens.GroupOf(screen) == layer)
            {
                return screen;
            }
        }
        return null;
    }

    #endregion
}
