using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using FC.Net;

namespace FC.State
{
    /// <summary>
    /// Holds the registered states, the stack of entered states and the active static states.
    /// Push pauses the top state (hiding its screens unless the new state keeps them visible) and
    /// pop shows it again and continues it with the id of the state that left; goto replaces the
    /// top state, or with clear empties the stack first. Server messages are offered to every
    /// registered state until one takes them. "EventStateActive" is emitted with the id of each
    /// stack state that becomes the top one.
    /// </summary>
    public class StateManager
    {
        public EventEmitter emitter = new EventEmitter();

        private Dictionary<string, GameState> states = new Dictionary<string, GameState>();
        private List<GameState> registered = new List<GameState>();
        private List<GameState> stack = new List<GameState>();
        private List<GameState> statics = new List<GameState>();

        public StateManager()
        {
            Facade.Instance.emitter.On<ResponseHead, JToken>("OnNetEvent", OnNetEvent);
        }

        /// <summary>Adds the state and initializes it once.</summary>
        public void Register(GameState state)
        {
            GameState old;
            if (states.TryGetValue(state.id, out old))
            {
                registered.Remove(old);
            }
            states[state.id] = state;
            registered.Add(state);
            state.Initialize();
        }

        public GameState GetState(string id)
        {
            GameState state;
            return id != null && states.TryGetValue(id, out state) ? state : null;
        }

        /// <summary>The id of the top state, or "" when the stack is empty.</summary>
        public string GetTopStateName()
        {
            return stack.Count > 0 ? stack[stack.Count - 1].id : string.Empty;
        }

        public string GetTopGameStateID()
        {
            return GetTopStateName();
        }

        public bool IsStateInStack(string id)
        {
            return stack.Exists(s => s.id == id);
        }

        public void PushState(string id, object data = null)
        {
            GameState next = Find(id);
            if (next == null)
            {
                return;
            }
            if (stack.Contains(next))
            {
                Leave(next);
            }
            GameState top = Top();
            if (top != null)
            {
                top.Pause();
                if (next.HidePrevious)
                {
                    top.isShow = false;
                    top.SetScreensVisible(false);
                }
            }
            Enter(next, data);
        }

        public void PopState()
        {
            GameState top = Top();
            if (top == null)
            {
                return;
            }
            Leave(top);
            GameState below = Top();
            if (below != null)
            {
                below.isShow = true;
                below.SetScreensVisible(true);
                below.Show();
                below.Continue(top.id);
                emitter.Emit<string>("EventStateActive", below.id);
            }
        }

        public void GotoState(string id, object data = null, bool clear = false)
        {
            GameState next = Find(id);
            if (next == null)
            {
                return;
            }
            if (clear)
            {
                while (stack.Count > 0)
                {
                    Leave(Top());
                }
            }
            else
            {
                if (stack.Contains(next))
                {
                    Leave(next);
                }
                if (stack.Count > 0)
                {
                    Leave(Top());
                }
            }
            Enter(next, data);
        }

        /// <summary>
        /// Enters a static state. One that is active already enters again when it is given new
        /// data, or when reenter is true; otherwise it stays as it is.
        /// </summary>
        public void ActiveState(string id, object data = null, bool reenter = false)
        {
            GameState state = Find(id);
            if (state == null)
            {
                return;
            }
            if (statics.Contains(state))
            {
                if (!reenter && data == null)
                {
                    return;
                }
                DisableState(id);
            }
            statics.Add(state);
            state.isShow = true;
            Coroutines.Run(EnterRoutine(state, data, false));
        }

        public void DisableState(string id)
        {
            GameState state = GetState(id);
            if (state == null || !statics.Contains(state))
            {
                return;
            }
            statics.Remove(state);
            state.isShow = false;
            state.Leave();
        }

        /// <summary>Runs every registered state's OnUpdate; called each frame by the facade.</summary>
        public void Update()
        {
            foreach (GameState state in registered.ToArray())
            {
                state.OnUpdate();
            }
        }

        private void OnNetEvent(ResponseHead head, JToken data)
        {
            foreach (GameState state in registered.ToArray())
            {
                if (state.OnNetEvent(head.id, data))
                {
                    return;
                }
            }
        }

        private GameState Find(string id)
        {
            GameState state = GetState(id);
            if (state == null)
            {
                FC.Debug.LogError("No state registered as {0}", id);
            }
            return state;
        }

        private GameState Top()
        {
            return stack.Count > 0 ? stack[stack.Count - 1] : null;
        }

        private void Enter(GameState state, object data)
        {
            stack.Add(state);
            state.isShow = true;
            Coroutines.Run(EnterRoutine(state, data, true));
        }

        private IEnumerator EnterRoutine(GameState state, object data, bool inStack)
        {
            yield return state.Enter(data);
            // A state may leave again while it enters (PopState inside OnEnter).
            if (inStack ? !stack.Contains(state) : !statics.Contains(state))
            {
                yield break;
            }
            state.Show();
            if (inStack && Top() == state)
            {
                emitter.Emit<string>("EventStateActive", state.id);
            }
        }

        private void Leave(GameState state)
        {
            stack.Remove(state);
            state.isShow = false;
            state.Leave();
            state.CleanUp();
        }
    }
}
