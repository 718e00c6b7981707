// Stand-in for the UnityEngine engine API (part of the project's stubs): the stand-in's own frame loop.
// Not a Unity class: the host program and the tests drive the engine through Engine.Frame/RunFor and
// reset it with Engine.Reset. It also holds the lifecycle (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), the message dispatch by reflection, Invoke timers and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs a frame loop that the host drives by hand. Each Frame advances Time, calls Start for
    /// scripts that are live but not yet started, then calls Update, moves the Animators, fires due
    /// Invoke timers and calls LateUpdate; due deferred Destroys and a requested level load run
    /// only after all of that. GameObjects, scripts and Animators register in lists guarded by one
    /// lock, and each pass works on an array snapshot, so objects created or destroyed during a
    /// pass do not upset the iteration. Refresh sets a script's awoken, live and started flags;
    /// AddComponent, the enabled setter and SetActive all call it, and so does the destroy code.
    /// Engine messages and SendMessage targets are found by reflection over the type and its base
    /// types, and each lookup is cached by type, name and argument type. Exceptions thrown inside a
    /// called method are logged, not passed on.
    /// </summary>
    public static class Engine
    {
        sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate;      // < 0: once
            public bool cancelled;
        }

        static readonly object sync = new();
        static readonly List<GameObject> gameObjects = new();
        static readonly List<MonoBehaviour> behaviours = new();
        static readonly List<Animator> animators = new();
        static readonly List<PendingInvoke> invokes = new();
        static readonly List<(Object target, double at)> pendingDestroys = new();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new();
        static int? pendingLevel;

        /// <summary>Called with the level number after Application.LoadLevel has cleared the scene; the host builds it again.</summary>
        public static Action<int> SceneLoader;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Live GameObjects without a parent, in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots =>
            SnapshotGameObjects().Where(go => go.transform.parent == null).ToList();

        // ---------------------------------------------------------------- the frame loop

        /// <summary>
        /// One frame: advances Time, calls Start where needed, Update, moves the Animators, due Invokes,
        /// LateUpdate, then runs the deferred Destroys and a pending LoadLevel.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            MonoBehaviour[] snapshot = SnapshotBehaviours();
            foreach (MonoBehaviour b in snapshot)
                if (b.live && !b.started) CallStart(b);
            foreach (MonoBehaviour b in snapshot)
            {
                if (!b.live) continue;
                if (!b.started) CallStart(b);
                if (b.live) Call(b, "Update");
            }
            foreach (Animator a in SnapshotAnimators())
                if (!a.destroyed) a.Advance(Time.deltaTime);
            RunInvokes();
            foreach (MonoBehaviour b in snapshot)
                if (b.live && b.started) Call(b, "LateUpdate");
            RunDeferredDestroys();
            RunLevelLoad();
        }

        public static void RunFrames(int n, float step = 1f / 30f)
        {
            for (int i = 0; i < n; i++) Frame(step);
        }

        /// <summary>Runs frames for that much time, sleeping so that game time keeps pace with the wall clock.</summary>
        public static void RunFor(float seconds, float step = 1f / 30f)
        {
            var clock = Stopwatch.StartNew();
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                Frame(step);
                elapsed += step;
                double ahead = elapsed - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        /// <summary>Sends OnApplicationPause(paused) to every enabled script.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in SnapshotBehaviours())
                if (b.live) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object and clears the engine's statics (PlayerPrefs is reloaded from its file).</summary>
        public static void Reset()
        {
            // Objects that scripts make while they are destroyed are destroyed too.
            for (int pass = 0; pass < 3 && Roots.Count > 0; pass++)
            {
                foreach (GameObject go in Roots) DestroyNow(go);
            }
            lock (sync)
            {
                gameObjects.Clear();
                behaviours.Clear();
                animators.Clear();
                invokes.Clear();
                pendingDestroys.Clear();
                pendingLevel = null;
            }
            SceneLoader = null;
            QuitRequested = false;
            Time.ResetClock();
            Input.ResetState();
            Screen.ResetSize();
            Application.ResetState();
            PlayerPrefs.ForgetCache();
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject go)
        {
            lock (sync) gameObjects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour b)
        {
            lock (sync) behaviours.Add(b);
        }

        internal static void RegisterAnimator(Animator a)
        {
            lock (sync) animators.Add(a);
        }

        static Animator[] SnapshotAnimators()
        {
            lock (sync) return animators.ToArray();
        }

        internal static GameObject[] SnapshotGameObjects()
        {
            lock (sync) return gameObjects.ToArray();
        }

        static MonoBehaviour[] SnapshotBehaviours()
        {
            lock (sync) return behaviours.ToArray();
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>Brings a script's state in line with its object: Awake once active, OnEnable/OnDisable on change.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (b.destroyed || go is null) return;
            if (!go.activeInHierarchy)
            {
                if (b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable");
                }
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool wanted = b.enabled && go.activeInHierarchy && !b.destroyed;
            if (wanted && !b.live)
            {
                b.live = true;
                Call(b, "OnEnable");
            }
            else if (!wanted && b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>Refresh for every script of the object and its descendants (after activation changes).</summary>
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        static void CallStart(MonoBehaviour b)
        {
            b.started = true;
            Call(b, "Start");
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (!target) return;
            lock (sync) pendingDestroys.Add((target, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        static void RunDeferredDestroys()
        {
            List<Object> due = new();
            lock (sync)
            {
                for (int i = 0; i < pendingDestroys.Count; i++)
                    if (pendingDestroys[i].at <= Time.timeAsDouble + 1e-6)
                    {
                        due.Add(pendingDestroys[i].target);
                        pendingDestroys.RemoveAt(i--);
                    }
            }
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case null:
                    return;
                case { destroyed: true }:
                    return;
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform:
                    Debug.LogError("Destroying the Transform component of a GameObject is not allowed; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable");
                }
                if (b.awoken) Call(b, "OnDestroy");
                CancelInvokes(b, null);
                lock (sync) behaviours.Remove(b);
            }
            if (c is Animator a)
                lock (sync) animators.Remove(a);
            c.destroyed = true;
            c.gameObject?.components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.dying) return;
            // Marked dying, the tree counts as inactive: live scripts get OnDisable, then everything is taken down.
            go.dying = true;
            RefreshTree(go);
            TearDown(go);
            Transform parent = go.transform.parentTransform;
            parent?.children.Remove(go.transform);
            go.transform.parentTransform = null;
        }

        static void TearDown(GameObject go)
        {
            go.dying = true;
            foreach (Component c in go.components.ToArray())
                if (c is not Transform) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray())
                TearDown(child.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
            lock (sync) gameObjects.Remove(go);
        }

        // ---------------------------------------------------------------- LoadLevel

        internal static void RequestLoadLevel(int level)
        {
            lock (sync) pendingLevel = level;
        }

        static void RunLevelLoad()
        {
            int level;
            lock (sync)
            {
                if (pendingLevel == null) return;
                level = pendingLevel.Value;
                pendingLevel = null;
            }
            foreach (GameObject go in Roots)
                if (!go.keepOnLoad) DestroyNow(go);
            try
            {
                SceneLoader?.Invoke(level);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            lock (sync)
                invokes.Add(new PendingInvoke { target = target, method = method, due = Time.timeAsDouble + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            lock (sync)
            {
                foreach (PendingInvoke p in invokes)
                    if (p.target == target && (method == null || p.method == method)) p.cancelled = true;
                invokes.RemoveAll(p => p.cancelled);
            }
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            lock (sync) return invokes.Any(p => p.target == target && (method == null || p.method == method));
        }

        static void RunInvokes()
        {
            PendingInvoke[] snapshot;
            lock (sync) snapshot = invokes.OrderBy(p => p.due).ToArray();
            foreach (PendingInvoke p in snapshot)
            {
                if (p.cancelled || p.due > Time.timeAsDouble + 1e-6) continue;
                if (p.rate < 0 || p.target.destroyed)
                {
                    p.cancelled = true;
                    lock (sync) invokes.Remove(p);
                }
                else p.due += Math.Max(p.rate, 1e-6);
                if (p.target.destroyed) continue;
                MethodInfo m = FindMethod(p.target.GetType(), p.method, null);
                if (m == null)
                    Debug.LogError($"Trying to Invoke method: {p.target.GetType().Name}.{p.method} couldn't be called.");
                else
                    Invoke(m, p.target, null);
            }
        }

        // ---------------------------------------------------------------- messages by reflection

        /// <summary>Calls an engine message (0 or 1 argument) if the script has it. Returns whether it had it.</summary>
        internal static bool Call(MonoBehaviour b, string method, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), method, arg?.GetType());
            if (m == null) return false;
            Invoke(m, b, arg);
            return true;
        }

        /// <summary>SendMessage to one script: a method of that name with no parameter or one that takes the value.</summary>
        internal static bool SendTo(MonoBehaviour b, string method, object value)
        {
            MethodInfo m = FindMethod(b.GetType(), method, value == null ? typeof(void) : value.GetType());
            if (m == null) return false;
            Invoke(m, b, value);
            return true;
        }

        static void Invoke(MethodInfo m, object target, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>
        /// The most derived instance method of that name, any visibility. argType null: no parameter;
        /// typeof(void): a null value (no parameter, or one reference-type parameter); otherwise a parameter
        /// that accepts argType, or no parameter.
        /// </summary>
        static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            lock (methodCache)
                if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo noArgs = null, oneArg = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) noArgs ??= m;
                    else if (ps.Length == 1 && argType != null && Accepts(ps[0].ParameterType, argType)) oneArg ??= m;
                }
                found = oneArg ?? noArgs;
            }
            lock (methodCache) methodCache[key] = found;
            return found;
        }

        static bool Accepts(Type parameter, Type argType) =>
            argType == typeof(void) ? !parameter.IsValueType || Nullable.GetUnderlyingType(parameter) != null
                                    : parameter.IsAssignableFrom(argType);
    }
}
