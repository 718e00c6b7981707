using UnityEngine;
using FC.DS;
using FC.Net;
using FC.Scene;
using FC.State;
using FC.UI;

namespace FC
{
    /// <summary>
    /// The one object that holds the framework's parts: stores, states, screens, scenes, the
    /// server end point and the event emitter. It lives on its own game object, whose frames hand
    /// the server's replies to the game and update the states.
    /// </summary>
    public class Facade : MonoBehaviour
    {
        private static Facade instance;

        public DataStoreManager dataStoreManager;
        public StateManager stateManager;
        public ScreensManager screensManager;
        public SceneManager sceneManager;
        public WWWEndPoint apiEndPoint;
        public EventEmitter emitter = new EventEmitter();
        public FacadeConfig config;

        /// <summary>True when requests carry the versions of the stores the client holds.</summary>
        public bool SendDSVersion;

        public static Facade Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("Facade");
                    instance = go.AddComponent<Facade>();
                }
                return instance;
            }
        }

        /// <summary>Makes the configured stores, so data can be put in before Initialize.</summary>
        public void PreInit(FacadeConfig config)
        {
            this.config = config;
            dataStoreManager = new DataStoreManager(config.dsConfig);
        }

        public void Initialize(FacadeConfig config)
        {
            this.config = config;
            if (dataStoreManager == null)
            {
                dataStoreManager = new DataStoreManager(config.dsConfig);
            }
            stateManager = new StateManager();
            screensManager = new ScreensManager(config.uiConfig);
            sceneManager = new SceneManager(config.sceneConfig);
            apiEndPoint = new WWWEndPoint(config.serverUrl, config.netConfig);
        }

        public Request GetRequest(string id)
        {
            return NetEventsFactory.CreateRequest(id);
        }

        public void SendRequest(Request request, Action<Response> callback = null)
        {
            apiEndPoint.Service(request, callback);
        }

        private void Update()
        {
            if (apiEndPoint != null)
            {
                apiEndPoint.Update();
            }
            if (stateManager != null)
            {
                stateManager.Update();
            }
        }
    }
}
