using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.Scene;
using FC.UI;

/// <summary>
/// Plays a battle replay on the battle scene. InitBattle puts a BattleTeam for every squad with
/// cards of the battle store ("battle.selfSquads" / "battle.rivalSquads") on the scene: own
/// squads on the "self" mount, rivals on the "rival" mount facing them, each side's first squad
/// in the centre slot. PlayBattle then plays the reply's steps in order: for a step
/// {side, squad, [triggerSkillId, triggerCardId], effects[]} it focuses the acting squad
/// (EventFocus side, squad), swaps it into its side's centre slot, casts its skill (the team's
/// EventCastSkill) and plays each effect {side, squad, effectType, effectNum, effectId, [buff]}
/// on the team it names, with the acting team as attacker; the teams change the squads in the
/// store as they go and report EventRefresh. After the last step the squads take their final HP
/// from "battle.finalSelfSquads" / "battle.finalRivalSquads" and the focus is cleared. The teams
/// share this controller's actions, so listeners hear them through it. Everything runs as
/// coroutines tagged "Combat", so stopping that tag stops the replay.
/// </summary>
public class BattleController : UIDataLink
{
    public const string EventRefresh = "EventRefresh";
    public const string EventCastSkill = "EventCastSkill";
    public const string EventFocus = "EventFocus";
    public const string CoroutineTag = "Combat";
    public const string SideSelf = "self";
    public const string SideRival = "rival";

    /// <summary>Scales the length of every battle animation (2 plays at half speed).</summary>
    public static float timeFactor = 1f;

    /// <summary>The animation curves of the battle moves.</summary>
    public static CurveSet combatCurveSet = CurveSet.CreateDefault();

    /// <summary>The battle's effect prefabs by name.</summary>
    public static EffectSet effectSet = new EffectSet();

    private SceneController scene_;
    private DataStoreJson dataStore_;
    private GameObject battleRoot_;
    private Dictionary<string, BattleTeam> teams_ = new Dictionary<string, BattleTeam>();
    private int stepIndex_ = -1;
    private bool finished_;

    /// <summary>The step being played, -1 before the first.</summary>
    public int stepIndex
    {
        get { return stepIndex_; }
    }

    /// <summary>True once every step has been played.</summary>
    public bool finished
    {
        get { return finished_; }
    }

    /// <summary>The team of a side's squad ("self"/"rival", "squad_N"), or null.</summary>
    public BattleTeam GetTeam(string side, string squad)
    {
        BattleTeam team;
        if (side != null && squad != null && teams_.TryGetValue(side + "." + squad, out team) && team != null)
        {
            return team;
        }
        return null;
    }

    /// <summary>
    /// Sets up a new battle from the store: the previous battle's teams and listeners go, and a
    /// team is linked for every squad that has cards.
    /// </summary>
    public void InitBattle(SceneController sc, DataStoreJson ds)
    {
        scene_ = sc;
        dataStore_ = ds;
        dataStoreID = ds != null ? ds.id : string.Empty;
        dataPath = "battle";
        stepIndex_ = -1;
        finished_ = false;
        actions.Clear();

        if (battleRoot_ != null)
        {
            Object.DestroyImmediate(battleRoot_);
        }
        teams_.Clear();
        battleRoot_ = new GameObject("BattleTeams");
        Util.Parent(sc.gameObject, battleRoot_);

        JObject root = ds != null ? ds.GetValue(string.Empty) as JObject : null;
        if (root == null)
        {
            FC.Debug.LogError("BattleController: the battle store holds no battle");
            return;
        }
        bool bossSide = root["bossType"] != null && root["bossType"].ToString() == "normal";

        LinkSide(root, SideSelf, MountPoint(SideSelf, 0f), 1f, false);
        LinkSide(root, SideRival, MountPoint(SideRival, 180f), -1f, bossSide);
    }

    /// <summary>Plays the steps of the battle one after the other, then settles the final HP.</summary>
    public IEnumerator PlayBattle()
    {
        yield return null;

        JArray steps = dataStore_ != null ? dataStore_.GetValue("battle.steps") as JArray : null;
        if (steps != null)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                stepIndex_ = i;
                JObject step = steps[i] as JObject;
                if (step == null)
                {
                    continue;
                }
                yield return Coroutines.Run(PlayStep(step), CoroutineTag);
            }
        }

        SettleFinalHP(SideSelf);
        SettleFinalHP(SideRival);
        actions.Emit<string, string>(EventFocus, string.Empty, string.Empty);
        finished_ = true;
        yield return new WaitForSeconds(0.5f * timeFactor);
    }

    private IEnumerator PlayStep(JObject step)
    {
        string side = Text(step["side"]);
        string squad = Text(step["squad"]);
        BattleTeam attacker = GetTeam(side, squad);
        if (attacker == null)
        {
            FC.Debug.LogWarning("BattleController: step {0} names no team ({1} {2})", stepIndex_, side, squad);
            yield break;
        }

        actions.Emit<string, string>(EventFocus, side, squad);
        yield return Coroutines.Run(BringToCentre(side, attacker), CoroutineTag);
        yield return Coroutines.Run(attacker.CastSkill(step), CoroutineTag);

        JArray effects = step["effects"] as JArray;
        if (effects == null)
        {
            yield break;
        }
        foreach (JToken token in effects)
        {
            JObject effect = token as JObject;
            if (effect == null)
            {
                continue;
            }
            BattleTeam target = GetTeam(Text(effect["side"]), Text(effect["squad"]));
            if (target == null)
            {
                FC.Debug.LogWarning("BattleController: an effect of step {0} names no team", stepIndex_);
                continue;
            }
            yield return Coroutines.Run(target.PlayEffect(effect, attacker), CoroutineTag);
        }
    }

    /// <summary>Swaps the team into its side's centre slot with the team that is there.</summary>
    private IEnumerator BringToCentre(string side, BattleTeam team)
    {
        int from = team.currIndex_;
        if (from == 0)
        {
            yield break;
        }
        BattleTeam centre = null;
        foreach (KeyValuePair<string, BattleTeam> pair in teams_)
        {
            if (pair.Value != null && pair.Value != team && pair.Key.StartsWith(side + ".") && pair.Value.currIndex_ == 0)
            {
                centre = pair.Value;
            }
        }
        IEnumerator moving = Coroutines.Run(team.ChangeIndex(0), CoroutineTag);
        IEnumerator leaving = centre != null ? Coroutines.Run(centre.ChangeIndex(from), CoroutineTag) : null;
        yield return moving;
        if (leaving != null)
        {
            yield return leaving;
        }
    }

    /// <summary>Gives each squad of the side the HP the reply says it ended with.</summary>
    private void SettleFinalHP(string side)
    {
        JObject finals = dataStore_.GetValue("battle.final" + Capital(side) + "Squads") as JObject;
        if (finals == null)
        {
            return;
        }
        foreach (JProperty squad in finals.Properties())
        {
            BattleTeam team = GetTeam(side, squad.Name);
            JToken hp = squad.Value["HP"];
            if (team == null || hp == null)
            {
                continue;
            }
            int value = Mathf.Max(0, Util.ParseInt(hp, 0));
            string path = "battle." + side + "Squads." + squad.Name + ".HP";
            if (Util.ParseInt(dataStore_.GetValue(path), -1) != value)
            {
                dataStore_.SetValue(path, value);
                actions.Emit(EventRefresh);
            }
            team.SetTeamState();
        }
    }

    private void LinkSide(JObject root, string side, GameObject mount, float direction, bool isBoss)
    {
        JObject squads = root.SelectToken("battle." + side + "Squads") as JObject;
        if (squads == null)
        {
            return;
        }
        int slot = 0;
        foreach (JProperty squad in squads.Properties())
        {
            JArray cards = squad.Value["cards"] as JArray;
            if (cards == null || cards.Count == 0 || slot > 2)
            {
                continue;
            }
            GameObject go = new GameObject(side + "_" + squad.Name);
            Util.Parent(mount, go);
            BattleTeam team = go.AddComponent<BattleTeam>();
            team.isBoss = isBoss;
            team.actions = actions;
            BattleTeam.Link(go, dataStore_.id, "battle." + side + "Squads." + squad.Name, slot, scene_.camera, direction);
            team.SetTeamState();
            teams_[side + "." + squad.Name] = team;
            slot++;
        }
    }

    /// <summary>The scene's mount of a side, or one made under the battle root turned by yaw.</summary>
    private GameObject MountPoint(string side, float yaw)
    {
        GameObject mount = Util.GetObject(scene_.gameObject, side);
        if (mount == null)
        {
            mount = new GameObject(side);
            Util.Parent(battleRoot_, mount);
            mount.transform.localRotation = Quaternion.AngleAxis(yaw, Vector3.up);
        }
        GameObject holder = new GameObject(side + "Teams");
        Util.Parent(mount, holder);
        if (mount.transform.parent != battleRoot_.transform)
        {
            // Teams on a mount of the scene itself still go when the battle is set up again.
            holder.transform.SetParent(battleRoot_.transform, true);
        }
        return holder;
    }

    private static string Text(JToken token)
    {
        return token != null && token.Type != JTokenType.Null ? token.ToString() : null;
    }

    private static string Capital(string side)
    {
        return char.ToUpperInvariant(side[0]) + side.Substring(1);
    }

    /// <summary>
    /// Named animation curves (time 0..1 to a factor). A name with no curve of its own gets the
    /// straight line from 0 to 1.
    /// </summary>
    public class CurveSet
    {
        private Dictionary<string, AnimationCurve> curves_ = new Dictionary<string, AnimationCurve>();

        public AnimationCurve GetCurve(string name)
        {
            AnimationCurve curve;
            if (name != null && curves_.TryGetValue(name, out curve))
            {
                return curve;
            }
            return new AnimationCurve();
        }

        public void SetCurve(string name, AnimationCurve curve)
        {
            curves_[name] = curve;
        }

        /// <summary>
        /// The battle's moves: "shake" (a hit team's knock-back that swings out and settles),
        /// "NormalAttack" (a lunge toward the target and back), "swapX/Y/Z" (a team's move to
        /// another slot) and "swapAlpha" (the team fading out and back in while it moves).
        /// </summary>
        public static CurveSet CreateDefault()
        {
            CurveSet set = new CurveSet();
            set.SetCurve("shake", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.15f, 1f),
                new Keyframe(0.35f, -0.5f), new Keyframe(0.55f, 0.25f), new Keyframe(0.75f, -0.1f), new Keyframe(1f, 0f)));
            set.SetCurve("NormalAttack", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.35f, 0.5f),
                new Keyframe(0.6f, 0.5f), new Keyframe(1f, 0f)));
            set.SetCurve("swapX", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            set.SetCurve("swapY", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            set.SetCurve("swapZ", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            set.SetCurve("swapAlpha", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.3f), new Keyframe(1f, 1f)));
            return set;
        }
    }

    /// <summary>
    /// The battle's effect prefabs by name (art is a blank placeholder here): each is made once
    /// under an inactive holder and handed out to be copied. "DamageNum" carries the TextMesh the
    /// damage number is written on.
    /// </summary>
    public class EffectSet
    {
        public const string EffectPath = "Art/Effect/";
        public const string DamageNum = "DamageNum";

        private Dictionary<string, GameObject> effects_ = new Dictionary<string, GameObject>();
        private GameObject holder_;

        public GameObject GetEffect(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            GameObject effect;
            if (effects_.TryGetValue(name, out effect) && effect != null)
            {
                return effect;
            }
            if (holder_ == null)
            {
                holder_ = new GameObject("BattleEffects");
                holder_.SetActive(false);
                Object.DontDestroyOnLoad(holder_);
            }
            effect = Assets.Load(EffectPath + name) as GameObject;
            if (effect == null)
            {
                return null;
            }
            effect.name = name;
            Util.Parent(holder_, effect);
            if (name == DamageNum)
            {
                GameObject text = new GameObject("Text");
                Util.Parent(effect, text);
                text.AddComponent<TextMesh>();
            }
            effects_[name] = effect;
            return effect;
        }
    }
}
