// Stand-in for the PrivetorLab vendor SDK: its main-loop hook. One hidden GameObject carries a
// MonoBehaviour whose Update runs, on the game's main loop, the callbacks the SDK posted and the
// update of every live socket (received packs, status changes, delayed connects, heartbeat).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PrivetorLab.Net;
using UnityEngine;

namespace PrivetorLab
{
    internal sealed class KMainLoopPump : MonoBehaviour
    {
        void Update()
        {
            KMainLoop.Tick();
        }
    }

    internal static class KMainLoop
    {
        private static KMainLoopPump pump;
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly List<BaseSocket> sockets = new List<BaseSocket>();

        // Seconds on the game's clock (the one that advances with each frame).
        internal static float Now
        {
            get { return Time.realtimeSinceStartup; }
        }

        // Runs action on a later main-loop frame. Call from the main thread.
        internal static void Post(Action action)
        {
            EnsurePump();
            posted.Enqueue(action);
        }

        internal static void Add(BaseSocket socket)
        {
            EnsurePump();
            if (!sockets.Contains(socket))
                sockets.Add(socket);
        }

        internal static void Remove(BaseSocket socket)
        {
            sockets.Remove(socket);
        }

        internal static void Tick()
        {
            // Only what was posted before this frame; actions posted meanwhile wait a frame.
            int count = posted.Count;
            Action action;
            for (int i = 0; i < count && posted.TryDequeue(out action); i++)
                action();

            foreach (BaseSocket socket in sockets.ToArray())
                socket.MainLoopUpdate();
        }

        private static void EnsurePump()
        {
            if (pump != null)
                return;
            GameObject go = new GameObject("PrivetorLabMainLoop");
            pump = go.AddComponent<KMainLoopPump>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
    }
}
