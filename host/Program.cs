// The host: a short example that does the engine's part. It loads the scene (a game object with
// the game's `start` component), runs the engine's frames in real time and reads commands on
// stdin, one a line, in place of the display and the touch screen:
//   show                 the visible screens, top first, with each shown node and its text
//   click <name>         touches the topmost shown node of that name ("Parent/Child", "List[2]")
//   type <name> <text>   types the text into the input on that node
//   drag <name> <name>   drags the first node onto the second
//   key <KeyCode>        presses and releases a key (e.g. "key Escape", the back key)
//   pause / resume       sends the app to the background and back
//   wait <seconds>       runs frames for that long
//   quit                 ends
// Switches: --scene <Component> loads a game object with that component of the game (e.g. the
// debug scene ChatUI) in place of `start`; --set <field>=<value> (repeatable) gives one of its
// public fields a value before it starts, as a scene's inspector setting would.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using FC.UI;
using UnityEngine;

public static class Program
{
    const float FrameTime = 1f / 30f;

    static Type sceneComponent = typeof(start);
    static readonly List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();

    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length)
            {
                string name = args[++i];
                sceneComponent = typeof(start).Assembly.GetTypes().FirstOrDefault(t =>
                    typeof(MonoBehaviour).IsAssignableFrom(t) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
                if (sceneComponent == null)
                {
                    Console.Error.WriteLine("no component " + name + " in the game");
                    return 2;
                }
            }
            else if (args[i] == "--set" && i + 1 < args.Length && args[i + 1].Contains('='))
            {
                string[] pair = args[++i].Split('=', 2);
                settings.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
            }
            else
            {
                Console.Error.WriteLine("usage: Host [--scene <Component>] [--set <field>=<value>]...");
                return 2;
            }
        }

        Engine.SceneLoader = level => LoadScene();
        LoadScene();

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        var clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (!Engine.QuitRequested)
        {
            if (clock.Elapsed.TotalSeconds >= waitUntil)
            {
                if (lines.IsCompleted)
                {
                    break;
                }
                if (lines.TryTake(out string line))
                {
                    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0 || words[0].StartsWith("#"))
                    {
                        continue;
                    }
                    Console.WriteLine("> " + line.Trim());
                    if (words[0] == "quit")
                    {
                        break;
                    }
                    if (words[0] == "wait" && words.Length > 1)
                    {
                        waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Run(words, line.Trim());
                    }
                }
            }
            Engine.Frame(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }
        return 0;
    }

    /// <summary>The scene: a game object with `start`, or with the component --scene names and its --set fields.</summary>
    static void LoadScene()
    {
        Component scene = new GameObject(sceneComponent.Name).AddComponent(sceneComponent);
        foreach (KeyValuePair<string, string> setting in settings)
        {
            FieldInfo field = sceneComponent.GetField(setting.Key, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
            {
                Console.WriteLine("  no public field " + setting.Key + " on " + sceneComponent.Name);
                continue;
            }
            field.SetValue(scene, Convert.ChangeType(setting.Value, field.FieldType, CultureInfo.InvariantCulture));
        }
    }

    static void Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "show":
                Console.Write(ScreensManager.Instance == null ? "(no screens)\n" : ScreensManager.Instance.Describe());
                return;
            case "click" when words.Length > 1:
                Touch(line.Substring(line.IndexOf(' ') + 1).Trim(), go => UITouch.Click(go));
                return;
            case "type" when words.Length > 2:
                Touch(words[1], go => UITouch.Type(go, words[2]));
                return;
            case "drag" when words.Length > 2:
                GameObject from = UITouch.FindTopmost(words[1]);
                GameObject to = UITouch.FindTopmost(words[2]);
                if (from != null && to != null)
                {
                    UITouch.Drag(from, to);
                }
                Console.WriteLine("  " + UITouch.lastReport);
                return;
            case "key" when words.Length > 1 && Enum.TryParse(words[1], out KeyCode key):
                Input.QueueKeyUp(key);
                return;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                return;
            default:
                Console.WriteLine("  unknown command: " + line);
                return;
        }
    }

    static void Touch(string name, Func<GameObject, bool> action)
    {
        GameObject go = UITouch.FindTopmost(name);
        if (go != null)
        {
            action(go);
        }
        Console.WriteLine("  " + UITouch.lastReport);
    }
}
