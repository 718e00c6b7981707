using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using FC;
using FC.UI;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The program as a player runs it: the scene with the game's start component on the engine
/// stand-in's frames, the stand-in server in this process on a loopback port as the client's
/// HTTP proxy, and touches on the shown screens.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly HttpStandIn server = new HttpStandIn();
    private readonly IWebProxy proxyBefore = HttpClient.DefaultProxy;

    public GameRun(params string[] replyDirs) : this(LoadScene, replyDirs)
    {
    }

    /// <summary>A run of another scene (e.g. a debug scene) in place of the one with start.</summary>
    public GameRun(System.Action loadScene, params string[] replyDirs)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Directory.CreateTempSubdirectory("prefs").FullName, "playerprefs.json");
        server.Log = TextWriter.Null;
        int port = server.Start(0, replyDirs);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        Engine.SceneLoader = level => loadScene();
        loadScene();
    }

    public void Dispose()
    {
        server.Stop();
        HttpClient.DefaultProxy = proxyBefore;
        Engine.Reset();
    }

    public string Top
    {
        get { return Facade.Instance.stateManager == null ? string.Empty : Facade.Instance.stateManager.GetTopStateName(); }
    }

    /// <summary>Runs frames until the condition holds; fails after the seconds given.</summary>
    public void RunUntil(Func<bool> condition, float seconds = 20f)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; top state " + Top + "; server got " + string.Join(",", System.Linq.Enumerable.Select(server.Requests, r => r.Id)));
            Engine.Frame(1f / 30f);
            Thread.Sleep(2);
        }
    }

    public void Wait(float seconds)
    {
        Engine.RunFrames((int)(seconds * 30), 1f / 30f);
    }

    public void Click(string name)
    {
        GameObject go = UITouch.FindTopmost(name);
        Assert.True(go != null && UITouch.Click(go), UITouch.lastReport);
        Engine.Frame(1f / 30f);
    }

    /// <summary>From the program's start through server select and login to home.</summary>
    public void LogIn()
    {
        RunUntil(() => Top == "selectserver");
        Click("StartBtn");
        RunUntil(() => Top == "chrome");
    }

    private static void LoadScene()
    {
        new GameObject("start").AddComponent<start>();
    }
}
