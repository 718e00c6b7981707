using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FC.DS;
using FC.Net;
using FC.Scene;
using FC.UI;

namespace FC.State
{
    /// <summary>
    /// One screen or mode of the game, entered by its id. The state manager keeps the entered
    /// states on a stack; static states are overlays outside the stack, switched with ActiveState
    /// and DisableState. A state builds its screens in OnEnter; the screens it created are removed
    /// when it leaves.
    /// </summary>
    public abstract class GameState
    {
        private List<UIScreen> screensCreated = new List<UIScreen>();
        private List<UIScreen> screensPushed = new List<UIScreen>();

        public abstract string id { get; }

        /// <summary>False keeps the previous state's screens visible under this one.</summary>
        public virtual bool HidePrevious
        {
            get { return true; }
        }

        /// <summary>True for overlay states switched with ActiveState and DisableState.</summary>
        public virtual bool IsStatic
        {
            get { return false; }
        }

        /// <summary>True while the state is entered and its screens are not hidden by another.</summary>
        public bool isShow
        {
            get;
            internal set;
        }

        /// <summary>Called once, when the state is registered.</summary>
        public virtual void Initialize()
        {
        }

        public virtual void Dispose()
        {
        }

        protected virtual void OnEnter(object data)
        {
        }

        /// <summary>Enters over several frames; the default enters at once with OnEnter.</summary>
        protected virtual IEnumerator OnEnterAsync(object data)
        {
            OnEnter(data);
            yield break;
        }

        protected virtual void OnLeave()
        {
        }

        /// <summary>
        /// Follows OnEnter once the state is entered, and comes before OnContinued when it is on
        /// top again.
        /// </summary>
        protected virtual void OnShow()
        {
        }

        /// <summary>Another state was pushed over this one.</summary>
        protected virtual void OnPaused()
        {
        }

        /// <summary>This state is on top again; prevID is the state that left.</summary>
        protected virtual void OnContinued(string prevID)
        {
        }

        /// <summary>Called every frame for every registered state, shown or not.</summary>
        public virtual void OnUpdate()
        {
        }

        /// <summary>A message from the server; true when this state took it.</summary>
        public virtual bool OnNetEvent(string id, JToken data)
        {
            return false;
        }

        // The manager's way into the protected handlers.
        internal IEnumerator Enter(object data)
        {
            return OnEnterAsync(data);
        }

        internal void Show()
        {
            OnShow();
        }

        internal void Leave()
        {
            OnLeave();
        }

        internal void Pause()
        {
            OnPaused();
        }

        internal void Continue(string prevID)
        {
            OnContinued(prevID);
        }

        /// <summary>Hides or shows again the screens this state pushed.</summary>
        internal void SetScreensVisible(bool visible)
        {
            foreach (UIScreen screen in screensPushed)
            {
                if (screen != null && Facade.Instance.screensManager.IsInGroup(screen))
                {
                    screen.gameObject.SetActive(visible);
                }
            }
        }

        /// <summary>Removes the screens the state pushed and created.</summary>
        internal void CleanUp()
        {
            ClearScreens();
            ClearScreensCreated();
        }

        #region States

        public static void GotoState(string id, object data = null, bool clear = false)
        {
            Facade.Instance.stateManager.GotoState(id, data, clear);
        }

        public static void PushState(string id, object data = null)
        {
            Facade.Instance.stateManager.PushState(id, data);
        }

        public static void ActiveState(string id, object data = null, bool reenter = false)
        {
            Facade.Instance.stateManager.ActiveState(id, data, reenter);
        }

        public static void DisableState(string id)
        {
            Facade.Instance.stateManager.DisableState(id);
        }

        /// <summary>Pops the state on top of the stack.</summary>
        public void PopState()
        {
            Facade.Instance.stateManager.PopState();
        }

        public GameState GetState(string id)
        {
            return Facade.Instance.stateManager.GetState(id);
        }

        public string GetTopStateName()
        {
            return Facade.Instance.stateManager.GetTopStateName();
        }

        public bool IsStateInStack(string id)
        {
            return Facade.Instance.stateManager.IsStateInStack(id);
        }

        public bool isMyInTop()
        {
            return Facade.Instance.stateManager.GetTopStateName() == this.id;
        }

        /// <summary>Emits the event on the facade's emitter.</summary>
        public void SendEvent(string name, object data)
        {
            Facade.Instance.emitter.Emit<object>(name, data);
        }

        /// <summary>Writes a business-intelligence event to the log.</summary>
        public static void SendCommonBILog(string name, Dictionary<string, string> data)
        {
            FC.Debug.Log("BI {0} {1}", name, JSON.SerializeObject(data));
        }

        #endregion

        #region Requests

        public static Request GetRequest(string id)
        {
            return NetEventsFactory.CreateRequest(id);
        }

        public static void SendRequest(Request request, Action<Response> callback = null)
        {
            Facade.Instance.apiEndPoint.Service(request, callback);
        }

        #endregion

        #region Data stores

        public static DataStore GetDataStore(string id)
        {
            return Facade.Instance.dataStoreManager.GetDataStore(id);
        }

        public DataStoreJson CreateDataStoreJson(string id)
        {
            return Facade.Instance.dataStoreManager.CreateDataStoreJson(id);
        }

        public DataStoreClass<T> CreateDataStoreClass<T>(string id)
        {
            return Facade.Instance.dataStoreManager.CreateDataStoreClass<T>(id);
        }

        public void DeleteDataStore(string id)
        {
            Facade.Instance.dataStoreManager.DeleteDataStore(id);
        }

        #endregion

        #region Screens

        public UIScreen CreateScreen(string name)
        {
            UIScreen screen = Facade.Instance.screensManager.CreateScreen(name);
            if (screen != null)
            {
                screensCreated.Add(screen);
            }
            return screen;
        }

        public void PushScreen(UIScreen screen, int layer = ScreenLayers.FullScreen)
        {
            if (screen == null)
            {
                return;
            }
            Facade.Instance.screensManager.PushScreen(screen, layer);
            screensPushed.Remove(screen);
            screensPushed.Add(screen);
        }

        public void PopScreen(int layer = ScreenLayers.FullScreen)
        {
            Facade.Instance.screensManager.PopScreen(layer);
        }

        public void RemoveScreen(string name, int layer = ScreenLayers.FullScreen)
        {
            Facade.Instance.screensManager.RemoveScreen(name, layer);
        }

        public void ClearScreenGroup(int layer)
        {
            Facade.Instance.screensManager.ClearScreenGroup(layer);
        }

        /// <summary>Takes the screens this state pushed out of their groups.</summary>
        public void ClearScreens()
        {
            foreach (UIScreen screen in screensPushed)
            {
                if (screen != null)
                {
                    Facade.Instance.screensManager.RemoveScreen(screen);
                }
            }
            screensPushed.Clear();
        }

        /// <summary>Destroys the screens this state created.</summary>
        public void ClearScreensCreated()
        {
            foreach (UIScreen screen in screensCreated)
            {
                if (screen != null)
                {
                    Facade.Instance.screensManager.DestroyScreen(screen);
                }
            }
            screensCreated.Clear();
            screensPushed.RemoveAll(s => s == null);
        }

        #endregion

        #region Scenes

        public IEnumerator LoadScene(string scene, Action<SceneController> onStart)
        {
            return Facade.Instance.sceneManager.LoadScene(scene, onStart);
        }

        public void UnloadScene(string scene)
        {
            Facade.Instance.sceneManager.UnloadScene(scene);
        }

        public GameObject GetScene(string scene)
        {
            return Facade.Instance.sceneManager.GetScene(scene);
        }

        #endregion
    }
}
