using FC;
using UnityEngine;

/// <summary>
/// Starts the game's framework the way start.cs does, from the program's own config files.
/// </summary>
public static class TestGame
{
    public static void StartFacade()
    {
        Engine.Reset();
        FacadeConfig config = new FacadeConfig();
        config.serverUrl = "http://dev.cardserver.example/cardserver/public/";
        config.netConfig = JSON.ParseObject<FC.Net.NetEventsConfig>(Assets.LoadText("config/NetEvent"));
        config.dsConfig = JSON.ParseObject<FC.DS.DataStoreConfig>(Assets.LoadText("config/DataStore"));
        config.uiConfig = JSON.ParseObject<FC.UI.UIConfig>(Assets.LoadText("config/UIConfig"));
        config.sceneConfig = JSON.ParseObject<FC.Scene.SceneConfig>(Assets.LoadText("config/SceneConfig"));
        Facade.Instance.PreInit(config);
        Facade.Instance.Initialize(config);
    }
}
