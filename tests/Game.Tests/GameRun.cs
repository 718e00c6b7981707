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
        // A finger lands between frames, after the screen it sees was drawn.
        Engine.Frame(1f / 30f);
        GameObject go = UITouch.FindTopmost(name);
        Assert.True(go != null && UITouch.Click(go), UITouch.lastReport);
        Engine.Frame(1f / 30f);
    }

    /// <summary>Touches the node and runs until the state is on top.</summary>
    public void Click(string name, string state)
    {
        Click(name);
        RunUntil(() => Top == state);
    }

    /// <summary>Drags the shown node onto the other one, as a finger would.</summary>
    public void Drag(string from, string to)
    {
        Engine.Frame(1f / 30f);
        GameObject a = UITouch.FindTopmost(from);
        Assert.True(a != null, UITouch.lastReport);
        GameObject b = UITouch.FindTopmost(to);
        Assert.True(b != null && UITouch.Drag(a, b), UITouch.lastReport);
        Engine.Frame(1f / 30f);
    }

    /// <summary>The text of the label at the path ("Parent/Child", "List[i]") on the topmost shown screen that has it; null when none shows it.</summary>
    public string Text(string path)
    {
        foreach (UIScreen screen in ScreensManager.Instance.VisibleScreens())
        {
            UINode node = screen;
            foreach (string step in path.Split('/'))
            {
                node = node != null ? node.GetUINode(step) : null;
            }
            if (node != null && node.gameObject.activeInHierarchy)
            {
                UILabel label = node.GetComponent<UILabel>();
                return label != null ? label.text : null;
            }
        }
        return null;
    }

    /// <summary>The fields of the last request of that id the server got.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<string, string> Sent(string id)
    {
        ReceivedRequest last = System.Linq.Enumerable.LastOrDefault(server.Requests, r => r.Id == id);
        Assert.True(last != null, "the server got no " + id);
        return last.Fields;
    }

    /// <summary>Quits the program and starts it again: the engine starts afresh, the PlayerPrefs file and the server stay.</summary>
    public void Restart()
    {
        Engine.Reset();
        Engine.SceneLoader = level => LoadScene();
        LoadScene();
    }

    /// <summary>A reply folder for a run: the stand-in's default reply of that file with one text replaced.</summary>
    public static string RepliesWith(string file, string oldText, string newText)
    {
        string dir = Directory.CreateTempSubdirectory("replies").FullName;
        File.WriteAllText(Path.Combine(dir, file), File.ReadAllText(Path.Combine(HttpStandIn.DefaultRepliesDir, file)).Replace(oldText, newText));
        return dir;
    }

    /// <summary>From the program's start through server select and login to home.</summary>
    public void LogIn()
    {
        RunUntil(() => Top == "selectserver");
        Click("StartBtn");
        RunUntil(() => Top == "chrome");
        Engine.Frame(1f / 30f);
    }

    private static void LoadScene()
    {
        new GameObject("start").AddComponent<start>();
    }
}
