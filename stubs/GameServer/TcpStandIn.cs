// What the stand-in servers (HttpStandIn, ChatRelay) share: the listener on 127.0.0.1, a task per
// connection, the connections kept so that Stop closes them, and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// A server on 127.0.0.1: Listen starts it, each connection it accepts is served by Serve on a
    /// task of its own, and Stop (or Dispose) ends it and closes the connections.
    /// </summary>
    public abstract class TcpStandIn : IDisposable
    {
        readonly List<TcpClient> clients = new();
        readonly string logTag;
        readonly bool noDelay;
        TcpListener? listener;
        CancellationTokenSource? stopping;

        /// <param name="logTag">What its log lines start with ("[server]", "[chat]").</param>
        /// <param name="noDelay">Whether the connections send small writes at once (no Nagle).</param>
        protected TcpStandIn(string logTag, bool noDelay)
        {
            this.logTag = logTag;
            this.noDelay = noDelay;
        }

        /// <summary>Where the log lines go (stdout unless set).</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>The port it listens on (the one picked when Start was given 0).</summary>
        public int Port { get; private set; }

        /// <summary>Throws when it is listening already.</summary>
        protected void ThrowIfStarted()
        {
            if (listener != null) throw new InvalidOperationException("already started");
        }

        /// <summary>Starts listening on 127.0.0.1:port (0: a free port, see Port); returns the port.</summary>
        protected int Listen(int port)
        {
            ThrowIfStarted();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            stopping = new CancellationTokenSource();
            _ = AcceptLoop(listener, stopping.Token);
            return Port;
        }

        public void Stop()
        {
            if (listener == null) return;
            stopping!.Cancel();
            listener.Stop();
            listener = null;
            CloseClients();
        }

        public void Dispose() => Stop();

        /// <summary>Closes every client connection (the listener stays).</summary>
        protected void CloseClients()
        {
            lock (clients)
            {
                foreach (TcpClient c in clients) c.Dispose();
                clients.Clear();
            }
        }

        /// <summary>Serves one connection until it closes (called on a task of its own).</summary>
        protected abstract Task Serve(TcpClient client, CancellationToken token);

        /// <summary>
        /// Runs serve on the connection and closes it: a client that went away or a stop ends it
        /// quietly, any other error is logged; then closed (if any) is called and the connection is
        /// let go.
        /// </summary>
        protected async Task ServeUntilClosed(TcpClient client, Func<Task> serve, Action? closed = null)
        {
            try
            {
                using (client)
                {
                    await serve();
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException || e is ObjectDisposedException)
            {
                // The client went away or the server is stopping.
            }
            catch (Exception e)
            {
                Write(logTag + " error: " + e.Message);
            }
            finally
            {
                closed?.Invoke();
                lock (clients) clients.Remove(client);
            }
        }

        protected void Write(string line)
        {
            lock (Log) Log.WriteLine(line);
        }

        async Task AcceptLoop(TcpListener l, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await l.AcceptTcpClientAsync(token);
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                if (noDelay) client.NoDelay = true;
                lock (clients) clients.Add(client);
                _ = Task.Run(() => Serve(client, token));
            }
        }
    }
}
