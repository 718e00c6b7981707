// Stand-in for the PrivetorLab vendor SDK: sockets (PrivetorLab.Net): KSocket<T>, a real TCP
// client (System.Net.Sockets). A background thread reads; packs, status changes and handler calls
// are delivered on the game's main loop (see MainLoop.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using PrivetorLab.Core;
using PrivetorLab.Util;

namespace PrivetorLab.Net
{
    public enum KSocketStatus
    {
        CONNECTED,
        DISCONNECTED,
        EXCEPTION,
        CONNECTING,
    }

    // Action types a socket sends to its handler, and the hook the main loop drives.
    public abstract class BaseSocket
    {
        // data: the new KSocketStatus, boxed as an int.
        public const string EventAction_SocketStatusChanged = "socket_status_changed";
        // data: the error message.
        public const string EventAction_Exception = "socket_exception";

        internal abstract void MainLoopUpdate();
    }

    public abstract class KSocket<T> : BaseSocket where T : IKCommand, IKPack, new()
    {
        public const int ConnectTimeoutMs = 10000;

        public string host;
        public int port;
        public bool DEBUG;
        public IActionHandler handler;
        // Seconds between heartbeats (SendPeer) while connected; 0 = none.
        public float TICK_TIME;

        protected KBasePackMgr<T> _packMgr;

        private enum EventKind { Connected, Data, Lost }

        private struct NetEvent
        {
            public EventKind kind;
            public int generation;
            public byte[] data;
            public Exception error;
        }

        // Filled by the reader thread, emptied on the main loop.
        private readonly ConcurrentQueue<NetEvent> events = new ConcurrentQueue<NetEvent>();
        private readonly object sync = new object();
        // Bumped whenever a connection is dropped or started, so late events of an old one are ignored.
        private int generation;
        private TcpClient client;
        private NetworkStream stream;

        private bool connecting;
        private float connectAt = -1f;
        private float connectedAt;
        private float lastTickAt;

        protected KSocket()
        {
            status = KSocketStatus.DISCONNECTED;
        }

        public KSocketStatus status { get; protected set; }

        public bool IsConnected
        {
            get { return status == KSocketStatus.CONNECTED; }
        }

        // Seconds the last connection lasted (0 if it never connected).
        public float LastKeptTime { get; protected set; }

        public void Connect()
        {
            Connect(-1f);
        }

        // Connects after delaySeconds (0 or negative: now). Does nothing while connected or while
        // an attempt is under way; a new call replaces a connect still waiting for its delay.
        public void Connect(float delaySeconds)
        {
            if (status == KSocketStatus.CONNECTED || connecting)
                return;
            KMainLoop.Add(this);
            if (delaySeconds <= 0f)
                StartConnect();
            else
                connectAt = KMainLoop.Now + delaySeconds;
        }

        // Closes the connection (or cancels a pending connect). The DISCONNECTED status is
        // delivered at once, as this is called on the main loop.
        public void Close()
        {
            connectAt = -1f;
            if (status == KSocketStatus.DISCONNECTED && !connecting)
                return;
            ConnectionEnded(null);
        }

        // Encodes pack and writes it. A write error is delivered on the next main-loop frame.
        public void Send(T pack)
        {
            if (status != KSocketStatus.CONNECTED)
            {
                KDebug.LogError("KSocket.Send: not connected");
                return;
            }
            byte[] bytes = _packMgr.EncodeToSend(pack);
            if (DEBUG)
                KDebug.Log("KSocket send: " + SafeLog(() => DebugLogSend(bytes)));
            lock (sync)
            {
                try
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    events.Enqueue(new NetEvent { kind = EventKind.Lost, generation = generation, error = ex });
                }
            }
        }

        // ---- hooks for subclasses ----

        protected virtual void SocketConnectted()
        {
        }

        protected virtual void SocketClosed()
        {
        }

        // Called every main-loop frame while the socket is live.
        public virtual void LoopUpdate()
        {
        }

        protected virtual void ProcessPack(T pack)
        {
        }

        // Heartbeat, called every TICK_TIME seconds while connected.
        protected virtual void SendPeer()
        {
        }

        protected virtual string DebugLogSend(byte[] data)
        {
            return KByteStream.ConvertByteToString(data);
        }

        protected virtual string DebugLogRecv(byte[] data, int index, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, index, part, 0, length);
            return KByteStream.ConvertByteToString(part);
        }

        protected void SendActionToHander(string type, object data)
        {
            if (handler != null)
                handler.handleAction(type, data, this);
        }

        // ---- main loop ----

        internal override void MainLoopUpdate()
        {
            float now = KMainLoop.Now;
            if (connectAt >= 0f && now >= connectAt)
                StartConnect();

            NetEvent e;
            while (events.TryDequeue(out e))
            {
                if (e.generation != generation)
                    continue;
                switch (e.kind)
                {
                    case EventKind.Connected:
                        connecting = false;
                        connectedAt = now;
                        lastTickAt = now;
                        SetStatus(KSocketStatus.CONNECTED);
                        SocketConnectted();
                        NotifyStatus();
                        break;
                    case EventKind.Data:
                        DeliverData(e.data, e.generation);
                        break;
                    case EventKind.Lost:
                        ConnectionEnded(e.error);
                        break;
                }
            }

            if (status == KSocketStatus.CONNECTED && TICK_TIME > 0f && now - lastTickAt >= TICK_TIME)
            {
                lastTickAt = now;
                SendPeer();
            }

            LoopUpdate();

            if (status != KSocketStatus.CONNECTED && !connecting && connectAt < 0f && events.IsEmpty)
                KMainLoop.Remove(this);
        }

        private void DeliverData(byte[] data, int gen)
        {
            List<T> packs = new List<T>();
            List<byte[]> frames = DEBUG ? new List<byte[]>() : null;
            _packMgr.Feed(data, 0, data.Length, packs, frames);
            for (int i = 0; i < packs.Count; i++)
            {
                if (gen != generation)
                    return; // closed by an earlier pack's handling
                if (DEBUG)
                {
                    byte[] frame = frames[i];
                    KDebug.Log("KSocket recv: " + SafeLog(() => DebugLogRecv(frame, 0, frame.Length)));
                }
                ProcessPack(packs[i]);
            }
        }

        private void StartConnect()
        {
            connectAt = -1f;
            connecting = true;
            int gen;
            lock (sync)
            {
                DropClient();
                gen = generation;
            }
            _packMgr.decodeErrorHandler = ex =>
            {
                KDebug.LogError("KSocket: bad pack dropped: {0}", ex.Message);
                SendActionToHander(EventAction_Exception, ex.Message);
            };
            _packMgr.ResetDecoder();
            SetStatus(KSocketStatus.CONNECTING);
            NotifyStatus();

            string h = host;
            int p = port;
            Thread reader = new Thread(() => Run(gen, h, p));
            reader.IsBackground = true;
            reader.Name = "KSocket " + h + ":" + p;
            reader.Start();
        }

        // Reader thread: connect, then read until the connection ends.
        private void Run(int gen, string h, int p)
        {
            TcpClient c = new TcpClient();
            NetworkStream s;
            try
            {
                c.NoDelay = true;
                if (!c.ConnectAsync(h, p).Wait(ConnectTimeoutMs))
                    throw new TimeoutException("connect to " + h + ":" + p + " timed out");
                s = c.GetStream();
            }
            catch (Exception ex)
            {
                c.Dispose();
                events.Enqueue(new NetEvent { kind = EventKind.Lost, generation = gen, error = Unwrap(ex) });
                return;
            }

            lock (sync)
            {
                if (gen != generation)
                {
                    c.Dispose();
                    return;
                }
                client = c;
                stream = s;
            }
            events.Enqueue(new NetEvent { kind = EventKind.Connected, generation = gen });

            byte[] buffer = new byte[8192];
            Exception error = null;
            try
            {
                int n;
                while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] chunk = new byte[n];
                    Buffer.BlockCopy(buffer, 0, chunk, 0, n);
                    events.Enqueue(new NetEvent { kind = EventKind.Data, generation = gen, data = chunk });
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            events.Enqueue(new NetEvent { kind = EventKind.Lost, generation = gen, error = error });
        }

        // The connection ended (closed, lost or refused): DISCONNECTED is delivered.
        private void ConnectionEnded(Exception error)
        {
            lock (sync)
            {
                DropClient();
            }
            bool wasConnected = status == KSocketStatus.CONNECTED;
            connecting = false;
            LastKeptTime = wasConnected ? KMainLoop.Now - connectedAt : 0f;
            if (error != null)
            {
                KDebug.Log("KSocket {0}:{1}: {2}", host, port, error.Message);
                SendActionToHander(EventAction_Exception, error.Message);
            }
            SetStatus(KSocketStatus.DISCONNECTED);
            SocketClosed();
            NotifyStatus();
        }

        // Call under lock(sync).
        private void DropClient()
        {
            generation++;
            if (client != null)
                client.Dispose();
            client = null;
            stream = null;
        }

        private void SetStatus(KSocketStatus value)
        {
            status = value;
        }

        private void NotifyStatus()
        {
            SendActionToHander(EventAction_SocketStatusChanged, (int)status);
        }

        private static Exception Unwrap(Exception ex)
        {
            AggregateException agg = ex as AggregateException;
            return agg != null && agg.InnerException != null ? agg.InnerException : ex;
        }

        private static string SafeLog(Func<string> log)
        {
            try
            {
                return log();
            }
            catch (Exception ex)
            {
                return "(log failed: " + ex.Message + ")";
            }
        }
    }
}
