/*
 * Coroutines and timed callbacks run from the Update of one Coroutines component, created on first
 * use. Run wraps an enumerator in a Routine that keeps a stack of nested enumerators, and Step
 * advances the top one until it yields something that must wait. Each frame, Update first fires
 * the timeouts that are due, then resumes each routine whose wait is over, then drops the finished
 * ones. The Routine is also the handle Run returns: its MoveNext stays true until it ends, so it
 * can be polled or yielded by another coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FC
{
    /// <summary>
    /// Runs coroutines on the engine's frames. A coroutine may yield null or a number (wait one
    /// frame), a WaitForSeconds (wait that long in game time) or another IEnumerator (run it to its
    /// end first). The value Run returns can itself be yielded to wait for the coroutine to end.
    /// </summary>
    public class Coroutines : MonoBehaviour
    {
        /// <summary>
        /// The root is kept only so that Stop can match the enumerator the caller passed in; the
        /// stack holds the enumerator now running on top of the coroutines that yielded it.
        /// </summary>
        private class Routine : IEnumerator
        {
            public IEnumerator root;
            public string tag;
            public bool done;
            /// <summary>
            /// This is compared with Time.time, so a wait follows game time, and 0 means no wait;
            /// the Timeout class below uses real time instead.
            /// </summary>
            public float waitUntil;
            public Routine waitFor;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();

            public object Current
            {
                get { return null; }
            }

            /// <summary>
            /// This keeps a waiting coroutine that yielded this handle paused until the routine
            /// ends or is stopped.
            /// </summary>
            public bool MoveNext()
            {
                return !done;
            }

            public void Reset()
            {
            }
        }

        /// <summary>
        /// When nextFrame is set, time is ignored and the action runs on the next Update.
        /// </summary>
        private class Timeout
        {
            public Action action;
            public float time;
            public bool nextFrame;
        }

        /// <summary>
        /// Stop and ClearTimeout check this field instead of the Runner property, so they never
        /// create the runner just to find nothing.
        /// </summary>
        private static Coroutines runner;
        private List<Routine> routines = new List<Routine>();
        private List<Timeout> timeouts = new List<Timeout>();

        private static Coroutines Runner
        {
            get
            {
                if (runner == null)
                {
                    GameObject go = new GameObject("FC.Coroutines");
                    runner = go.AddComponent<Coroutines>();
                }
                return runner;
            }
        }

        public static IEnumerator Run(IEnumerator routine)
        {
            return Run(routine, null);
        }

        /// <summary>
        /// Starts the coroutine and runs it up to its first yield at once.
        /// </summary>
        public static IEnumerator Run(IEnumerator routine, string tag)
        {
            Routine r = new Routine();
            r.root = routine;
            r.tag = tag;
            // A null routine gets a handle that is already done and is never listed, so yielding
            // it does not wait.
            if (routine == null)
            {
                r.done = true;
                return r;
            }
            r.stack.Push(routine);
            Runner.routines.Add(r);
            // Code up to the first yield runs before Run returns.
            Step(r);
            return r;
        }

        /// <summary>Stops every running coroutine started with this tag.</summary>
        public static void Stop(string tag)
        {
            if (runner == null)
            {
                return;
            }
            foreach (Routine r in runner.routines)
            {
                if (r.tag == tag)
                {
                    r.done = true;
                }
            }
        }

        /// <summary>Stops the coroutine started with this enumerator, or the one Run returned.</summary>
        public static void Stop(IEnumerator routine)
        {
            if (runner == null)
            {
                return;
            }
            foreach (Routine r in runner.routines)
            {
                if (r.root == routine || r == routine)
                {
                    r.done = true;
                }
            }
        }

        /// <summary>Calls the action once after the given milliseconds; the handle clears it.</summary>
        public static object SetTimeout(Action action, int milliseconds)
        {
            Timeout t = new Timeout();
            t.action = action;
            // For example, 1500 ms asked at real time 10.0 fires on the first Update at or after
            // 11.5.
            t.time = UnityEngine.Time.realtimeSinceStartup + milliseconds / 1000f;
            Runner.timeouts.Add(t);
            return t;
        }

        public static void ClearTimeout(object handle)
        {
            if (runner != null)
            {
                runner.timeouts.Remove(handle as Timeout);
            }
        }

        /// <summary>Calls the action on the next frame.</summary>
        public static void NextFrame(Action action)
        {
            Timeout t = new Timeout();
            t.action = action;
            t.nextFrame = true;
            Runner.timeouts.Add(t);
        }

        private void Update()
        {
            // The loop walks a copy, so an action may add or clear timeouts. Each timeout is
            // removed before its action runs, so it fires only once.
            foreach (Timeout t in timeouts.ToArray())
            {
                if (t.nextFrame || UnityEngine.Time.realtimeSinceStartup >= t.time)
                {
                    timeouts.Remove(t);
                    t.action();
                }
            }
            // A copy again, because a step can start new coroutines; those have already run their
            // first step inside Run.
            foreach (Routine r in routines.ToArray())
            {
                if (r.done)
                {
                    continue;
                }
                if (r.waitFor != null && !r.waitFor.done)
                {
                    continue;
                }
                if (UnityEngine.Time.time < r.waitUntil)
                {
                    continue;
                }
                Step(r);
            }
            // Stopped routines stay in the list until this point and are skipped above.
            routines.RemoveAll(r => r.done);
        }

        private static void Step(Routine r)
        {
            // Clearing both waits first means that a yield of null or a number leaves a plain
            // one-frame pause.
            r.waitFor = null;
            r.waitUntil = 0;
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    // An exception ends the whole routine, outer enumerators included, and any
                    // coroutine waiting on it resumes.
                    r.done = true;
                    UnityEngine.Debug.LogException(e);
                    return;
                }
                if (!more)
                {
                    // When a nested enumerator ends, the one below it resumes in the same step.
                    r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        r.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                Routine inner = current as Routine;
                WaitForSeconds wait = current as WaitForSeconds;
                if (inner != null)
                {
                    if (!inner.done)
                    {
                        r.waitFor = inner;
                        return;
                    }
                }
                else if (current is IEnumerator)
                {
                    // A nested coroutine starts at once, inside this one.
                    r.stack.Push((IEnumerator)current);
                }
                else if (wait != null)
                {
                    r.waitUntil = UnityEngine.Time.time + wait.seconds;
                    return;
                }
                else
                {
                    // Null, a number or any other value pauses the routine until the next Update.
                    return;
                }
            }
        }
    }
}
