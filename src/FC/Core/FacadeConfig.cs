namespace FC
{
    /// <summary>
    /// What the facade is started with: the server and the four configs read at start.
    /// </summary>
    public class FacadeConfig
    {
        public string serverUrl;
        public FC.Net.NetEventsConfig netConfig;
        public FC.DS.DataStoreConfig dsConfig;
        public FC.UI.UIConfig uiConfig;
        public FC.Scene.SceneConfig sceneConfig;
    }
}
