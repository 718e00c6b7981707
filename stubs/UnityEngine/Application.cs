// Stand-in for the UnityEngine engine API (part of the project's stubs): Application, Debug and the
// log callbacks, Time, Screen, Input, SystemInfo and their enums. The stand-in behaves like the editor.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates engine state for a host that drives frames: log calls print to the console and pass
    /// through Report to the registered callbacks, Time moves only by the steps given to Advance,
    /// QueueKeyUp keys become visible at the next BeginFrame, and the Reset methods restore
    /// defaults.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback mainThreadCallback, threadedCallback;

        /// <summary>
        /// Always reports the Windows editor, unlike Unity, which reports the platform it actually
        /// runs on.
        /// </summary>
        public static bool isEditor => true;
        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;

        /// <summary>Nothing to open: the URL is written to stdout as "[OpenURL] url".</summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);

        /// <summary>Sets Engine.QuitRequested; the host decides what to do.</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Console.WriteLine("[Application] Quit requested");
        }

        /// <summary>At the end of the current frame: destroys the scene (except DontDestroyOnLoad roots) and calls Engine.SceneLoader.</summary>
        public static void LoadLevel(int index) => Engine.RequestLoadLevel(index);

        public static void RegisterLogCallback(LogCallback handler) => mainThreadCallback = handler;
        public static void RegisterLogCallbackThreaded(LogCallback handler) => threadedCallback = handler;

        [ThreadStatic] static bool reporting;

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            if (reporting) return;   // a callback that logs must not loop
            reporting = true;
            try
            {
                mainThreadCallback?.Invoke(condition, stackTrace, type);
                threadedCallback?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[log callback failed] " + e);
            }
            finally
            {
                reporting = false;
            }
        }

        internal static void ResetState() => mainThreadCallback = threadedCallback = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight the object in the editor
        /// console.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("[Exception] " + exception);
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);

        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine($"[{type}] {text}");
            string stack = type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, false).ToString();
            Application.Report(text, stack, type);
        }
    }

    public static class Time
    {
        static double timeValue, realtimeValue;

        /// <summary>Game time in seconds (scaled by timeScale), as of the start of the frame.</summary>
        public static float time => (float)timeValue;
        public static float deltaTime { get; private set; }
        /// <summary>Unscaled time: the sum of the frame steps given to Engine.Frame.</summary>
        public static float realtimeSinceStartup => (float)realtimeValue;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static double timeAsDouble => timeValue;

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            realtimeValue += unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            timeValue += deltaTime;
        }

        internal static void ResetClock()
        {
            timeValue = realtimeValue = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, with fixed defaults, unlike Unity, where these are read-only and give the real
        /// screen size.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;

        internal static void ResetSize()
        {
            width = 640;
            height = 960;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> queuedUp = new(), upThisFrame = new();

        public static bool GetKeyUp(KeyCode key)
        {
            lock (queuedUp) return upThisFrame.Contains(key);
        }

        /// <summary>
        /// Always false here, as are the zero touch, mouse and acceleration readings below, unlike
        /// Unity, which reads the device.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKey(KeyCode key) => false;

        /// <summary>Stand-in only: GetKeyUp(key) is true during the next frame (e.g. the Android back key, Escape).</summary>
        public static void QueueKeyUp(KeyCode key)
        {
            lock (queuedUp) queuedUp.Add(key);
        }

        public static Vector3 acceleration => Vector3.zero;
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;
        public static Vector3 mousePosition => Vector3.zero;

        internal static void BeginFrame()
        {
            lock (queuedUp)
            {
                upThisFrame.Clear();
                upThisFrame.UnionWith(queuedUp);
                queuedUp.Clear();
            }
        }

        internal static void ResetState()
        {
            lock (queuedUp)
            {
                queuedUp.Clear();
                upThisFrame.Clear();
            }
            multiTouchEnabled = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Editor";

        /// <summary>A stable id made from the machine and user names.</summary>
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(
            SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }
}
