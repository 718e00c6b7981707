// Stand-in for the game's server (the real server is not rebuilt). It answers every request id with
// the reply file <id>.json from its reply folders and records and prints what the client sent.
// A small HTTP/1.1 server on a TcpListener: it takes origin-form request lines ("POST /a/b HTTP/1.1")
// and proxy-form ones ("POST http://host/a/b HTTP/1.1"), so the client can reach it as its HTTP proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>One request the stand-in got: its id (the last segment of the URL path) and its fields.</summary>
    public sealed record ReceivedRequest(string Id, string Method, string Path, IReadOnlyDictionary<string, string> Fields);

    /// <summary>
    /// The game server's HTTP side on 127.0.0.1, usable in-process by tests:
    /// <c>var s = new HttpStandIn(); s.Start(0, dir); ... s.Requests ...; s.Stop();</c>
    /// Replies are looked up as &lt;id&gt;.json in the folders given to Start, then in the default
    /// folder "replies" next to the program; with none, the answer is {"msgs":[]} and a warning.
    /// </summary>
    public sealed class HttpStandIn : TcpStandIn
    {
        public const string EmptyReply = "{\"msgs\":[]}";

        /// <summary>The folder of reply files next to the program.</summary>
        public static string DefaultRepliesDir => Path.Combine(AppContext.BaseDirectory, "replies");

        readonly List<ReceivedRequest> requests = new();
        string[] replyDirs = Array.Empty<string>();

        /// <summary>Its log lines (Log) are the request lines and warnings.</summary>
        public HttpStandIn() : base("[server]", false)
        {
        }

        /// <summary>The folders searched for replies, in order (the default folder last).</summary>
        public IReadOnlyList<string> ReplyDirs => replyDirs;

        /// <summary>The requests received so far, oldest first.</summary>
        public IReadOnlyList<ReceivedRequest> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        /// <summary>Starts listening on 127.0.0.1:port (0: a free port, see Port); returns the port.</summary>
        public int Start(int port, params string[] replyDirs)
        {
            ThrowIfStarted();
            this.replyDirs = replyDirs.Where(d => !string.IsNullOrEmpty(d)).Append(DefaultRepliesDir).ToArray();
            return Listen(port);
        }

        /// <summary>Answers the requests of one connection (keep-alive) until it closes.</summary>
        protected override Task Serve(TcpClient client, CancellationToken token)
        {
            return ServeUntilClosed(client, async () =>
            {
                Stream stream = new BufferedStream(client.GetStream());
                while (!token.IsCancellationRequested)
                {
                    HttpMessage? message = await HttpMessage.Read(stream, token);
                    if (message == null) return;
                    bool keepAlive = await Answer(message, stream, token);
                    if (!keepAlive) return;
                }
            });
        }

        async Task<bool> Answer(HttpMessage message, Stream stream, CancellationToken token)
        {
            if (message.Method == "CONNECT")
            {
                await Send(stream, 501, "Not Implemented", "text/plain", "tunnels are not supported", false, token);
                return false;
            }
            string path = message.Path;
            string id = Uri.UnescapeDataString(path.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "");
            if (id.Length == 0)
            {
                Write($"[server] warning: {message.Method} {message.Target} names no request id");
                await Send(stream, 404, "Not Found", "application/json", EmptyReply, message.KeepAlive, token);
                return message.KeepAlive;
            }

            var fields = new OrderedDictionary<string, string>(StringComparer.Ordinal);
            AddForm(fields, message.Query);
            string contentType = message.Header("Content-Type") ?? "";
            string body = Encoding.UTF8.GetString(message.Body);
            if (contentType.Contains("json", StringComparison.OrdinalIgnoreCase)) AddJson(fields, body);
            else AddForm(fields, body);

            var received = new ReceivedRequest(id, message.Method, path, fields);
            lock (requests) requests.Add(received);
            Write(Describe(received));

            string? reply = FindReply(id);
            if (reply == null)
            {
                Write($"[server] warning: no reply file {id}.json; answered {EmptyReply}");
                reply = EmptyReply;
            }
            await Send(stream, 200, "OK", "application/json; charset=utf-8", reply, message.KeepAlive, token);
            return message.KeepAlive;
        }

        /// <summary>The text of the first reply file for the id, or null.</summary>
        string? FindReply(string id)
        {
            // Only plain names: an id never reaches outside the reply folders.
            if (id.StartsWith('.') || id.Any(c => !(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.')))
                return null;
            foreach (string dir in replyDirs)
            {
                string file = Path.Combine(dir, id + ".json");
                if (File.Exists(file)) return File.ReadAllText(file);
            }
            return null;
        }

        /// <summary>The printed line: "[server] id field=value ...", one line, long values cut.</summary>
        static string Describe(ReceivedRequest r)
        {
            var sb = new StringBuilder("[server] ").Append(r.Id);
            foreach (var field in r.Fields)
            {
                string value = field.Value.Replace("\r", "\\r").Replace("\n", "\\n");
                if (value.Length > 300) value = value.Substring(0, 300) + "...";
                sb.Append(' ').Append(field.Key).Append('=').Append(value);
            }
            return sb.ToString();
        }

        static void AddForm(OrderedDictionary<string, string> fields, string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                fields[key] = value;
            }
        }

        static void AddJson(OrderedDictionary<string, string> fields, string text)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(text);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()! : p.Value.GetRawText();
            }
            catch (JsonException)
            {
                fields["body"] = text;
            }
        }

        static async Task Send(Stream stream, int status, string reason, string contentType, string body, bool keepAlive, CancellationToken token)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            string head = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {contentType}\r\nContent-Length: {content.Length}\r\n" +
                          $"Connection: {(keepAlive ? "keep-alive" : "close")}\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head), token);
            await stream.WriteAsync(content, token);
            await stream.FlushAsync(token);
        }
    }

    /// <summary>One HTTP/1.1 request as read from the connection.</summary>
    sealed class HttpMessage
    {
        const int MaxHeaderBytes = 64 * 1024;

        public string Method = "";
        public string Target = "";
        public string Version = "";
        public string Path = "";
        public string Query = "";
        public List<KeyValuePair<string, string>> Headers = new();
        public byte[] Body = Array.Empty<byte>();

        public string? Header(string name) =>
            Headers.LastOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        public bool KeepAlive
        {
            get
            {
                string connection = Header("Connection") ?? "";
                if (connection.Contains("close", StringComparison.OrdinalIgnoreCase)) return false;
                return Version != "HTTP/1.0" || connection.Contains("keep-alive", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>Reads the next request, or null when the connection closed before one began.</summary>
        public static async Task<HttpMessage?> Read(Stream stream, CancellationToken token)
        {
            string? line = await ReadLine(stream, token);
            while (line != null && line.Length == 0) line = await ReadLine(stream, token);   // stray CRLFs between requests
            if (line == null) return null;

            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3) throw new IOException("bad request line: " + line);
            var m = new HttpMessage { Method = parts[0].ToUpperInvariant(), Target = parts[1], Version = parts[2] };

            int headerBytes = 0;
            while (true)
            {
                string? h = await ReadLine(stream, token) ?? throw new IOException("connection closed in the headers");
                if (h.Length == 0) break;
                headerBytes += h.Length;
                if (headerBytes > MaxHeaderBytes) throw new IOException("headers too long");
                int colon = h.IndexOf(':');
                if (colon > 0) m.Headers.Add(new(h.Substring(0, colon).Trim(), h.Substring(colon + 1).Trim()));
            }
            m.SplitTarget();

            if (string.Equals(m.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), token);
                await stream.FlushAsync(token);
            }
            if ((m.Header("Transfer-Encoding") ?? "").Contains("chunked", StringComparison.OrdinalIgnoreCase))
                m.Body = await ReadChunked(stream, token);
            else if (int.TryParse(m.Header("Content-Length"), out int length) && length > 0)
                m.Body = await ReadExactly(stream, length, token);
            return m;
        }

        /// <summary>Path and query from an origin-form ("/a/b?q") or absolute ("http://host/a/b?q") target.</summary>
        void SplitTarget()
        {
            string target = Target;
            if (Uri.TryCreate(target, UriKind.Absolute, out Uri? uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
                target = uri.PathAndQuery;
            int q = target.IndexOf('?');
            Path = q < 0 ? target : target.Substring(0, q);
            Query = q < 0 ? "" : target.Substring(q + 1);
        }

        static async Task<byte[]> ReadChunked(Stream stream, CancellationToken token)
        {
            var body = new MemoryStream();
            while (true)
            {
                string sizeLine = await ReadLine(stream, token) ?? throw new IOException("connection closed in a chunk");
                int semi = sizeLine.IndexOf(';');
                int size = Convert.ToInt32((semi < 0 ? sizeLine : sizeLine.Substring(0, semi)).Trim(), 16);
                if (size == 0)
                {
                    while (!string.IsNullOrEmpty(await ReadLine(stream, token))) { }   // trailers
                    return body.ToArray();
                }
                body.Write(await ReadExactly(stream, size, token));
                await ReadLine(stream, token);
            }
        }

        static async Task<byte[]> ReadExactly(Stream stream, int count, CancellationToken token)
        {
            byte[] buffer = new byte[count];
            await stream.ReadExactlyAsync(buffer, token);
            return buffer;
        }

        /// <summary>A line without its CRLF (or LF), or null at the end of the stream.</summary>
        static async Task<string?> ReadLine(Stream stream, CancellationToken token)
        {
            var bytes = new List<byte>();
            byte[] one = new byte[1];
            while (true)
            {
                int n = await stream.ReadAsync(one, token);
                if (n == 0) return bytes.Count == 0 ? null : Encoding.Latin1.GetString(bytes.ToArray());
                if (one[0] == '\n') break;
                bytes.Add(one[0]);
                if (bytes.Count > MaxHeaderBytes) throw new IOException("line too long");
            }
            if (bytes.Count > 0 && bytes[^1] == '\r') bytes.RemoveAt(bytes.Count - 1);
            return Encoding.Latin1.GetString(bytes.ToArray());
        }
    }
}
