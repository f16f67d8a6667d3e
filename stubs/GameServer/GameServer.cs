// Game server stand-in: a plain in-memory HTTP server on 127.0.0.1 that answers the game's /login/, /listen/ (long
// poll) and /command/ requests well enough for the project's code to run. It is not the real game server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public partial class GameServer : IDisposable
    {
        /// <summary>Receives one line per request handled (null: silent).</summary>
        public Action<string> Log;
        /// <summary>How long a /listen/ poll is held before it answers "" (the client gives up after 30 s).</summary>
        public double PollHoldSeconds = 15;
        /// <summary>The catalog data file; by default catalogs.json beside the assembly.</summary>
        public string CatalogPath = Path.Combine(AppContext.BaseDirectory, "catalogs.json");

        public int Port { get; private set; }
        /// <summary>Base address for the client's `cler_server` PlayerPrefs value, e.g. http://127.0.0.1:5050</summary>
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        readonly object gate = new object();
        readonly Dictionary<string, Player> byDevice = new Dictionary<string, Player>();
        readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();
        readonly List<Player> readyQueue = new List<Player>();
        readonly Random random = new Random();
        Dictionary<string, string> catalogs;
        int matchesRestoreSeconds = 30 * 60;
        int nextPlayerId = 1001;
        int nextDuelId = 1;
        HttpListener listener;
        Timer statusTimer;

        /// <summary>Starts listening on 127.0.0.1:port; port 0 picks a free port. Returns the port.</summary>
        public int Start(int port = 0)
        {
            LoadCatalogs();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(AcceptLoop);
            // A player whose polls stop goes offline with no request of his: his watchers are told on this beat.
            statusTimer = new Timer(_ => { lock (gate) NoteStatuses(); }, null, 5000, 5000);
            return port;
        }

        public void Stop()
        {
            if (listener == null) return;
            statusTimer.Dispose();
            lock (gate)
                foreach (Player p in byId.Values)
                    if (p.Poll != null) p.Poll.TrySetResult(true);
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        void LoadCatalogs()
        {
            if (!File.Exists(CatalogPath)) throw new FileNotFoundException("Game server stand-in: no catalog file", CatalogPath);
            catalogs = new Dictionary<string, string>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(CatalogPath)))
            {
                foreach (JsonProperty cat in doc.RootElement.EnumerateObject())
                {
                    if (cat.Name.StartsWith("_")) continue; // comments
                    if (cat.Value.ValueKind == JsonValueKind.String)
                    {
                        catalogs[cat.Name] = cat.Value.GetString();
                        continue;
                    }
                    var ms = new MemoryStream();
                    using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                        cat.Value.WriteTo(w);
                    catalogs[cat.Name] = Encoding.UTF8.GetString(ms.ToArray());
                    if (cat.Name == "vals" && cat.Value.TryGetProperty("MatchesRestoreTime", out JsonElement mrt)
                        && int.TryParse(mrt.GetString(), out int minutes))
                        matchesRestoreSeconds = minutes * 60;
                }
            }
        }

        async Task AcceptLoop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { break; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        async Task Handle(HttpListenerContext ctx)
        {
            string reply;
            try
            {
                Dictionary<string, string> form = ReadForm(ctx.Request);
                string path = ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                string device = ctx.Request.Headers["uid"] ?? Field(form, "udid");
                if (path == "login") reply = Login(form, device);
                else if (path == "listen") reply = await Listen(Field(form, "uid"));
                else if (path == "command") reply = Command(Field(form, "com"), Field(form, "uid"), form);
                else { ctx.Response.StatusCode = 404; reply = "Not found"; }
                lock (gate) NoteStatuses();
                if (path != "listen" || reply.Length > 0)
                    Log?.Invoke("/" + path + "/ " + Field(form, "com") + " uid=" + (path == "login" ? device : Field(form, "uid")) + " -> " + Shorten(reply));
            }
            catch (Exception e)
            {
                ctx.Response.StatusCode = 500;
                reply = "ServerError";
                Log?.Invoke("error: " + e);
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(reply);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        static string Shorten(string s)
        {
            return s.Length > 160 ? s.Substring(0, 160) + "..." : s;
        }

        // ---- login ----

        string Login(Dictionary<string, string> form, string device)
        {
            lock (gate)
            {
                Player p;
                byDevice.TryGetValue(device ?? "", out p);
                if (Field(form, "name") == "-1") // logout: name=-1, pass=-1
                {
                    if (p != null)
                    {
                        Drop(p);
                        p.LoggedIn = false;
                        if (p.Poll != null) p.Poll.TrySetResult(true);
                    }
                    return "Logout";
                }
                if (p == null)
                {
                    p = new Player { Id = nextPlayerId++ };
                    p.Saved["_mt_cn"] = "10"; // a new player starts with full matches (map play needs one)
                    byDevice[device ?? ""] = p;
                    byId[p.Id] = p;
                }
                Drop(p);
                p.Outbox.Clear();
                p.Told.Clear();
                p.AskedFbIds.Clear();
                if (p.Poll != null) p.Poll.TrySetResult(true);
                p.LoggedIn = true;
                p.LastLogin = DateTime.Now;
                p.LastPoll = DateTime.Now;
                // Field 2 must be True: ConnectionManager.CallOnLogin runs its callback only then.
                return "Success:" + p.Id + ":True" + SavedPairs(p, true);
            }
        }

        /// <summary>":key:value" pairs for Settings.LoadFromServer (read from index 3). _schm is always sent,
        /// since a reply without it locks every scheme.</summary>
        string SavedPairs(Player p, bool atLogin)
        {
            var sb = new StringBuilder();
            if (atLogin)
            {
                if (p.Name.Length > 0) sb.Append(":_name:").Append(p.Name.Replace(":", "\\;"));
                foreach (var kv in p.Saved)
                    if (kv.Key != "_schm") sb.Append(':').Append(kv.Key).Append(':').Append(kv.Value.Replace(":", ""));
                if (p.SubscrId > 0)
                {
                    int left = p.SubscrDays - 1 - (int)(DateTime.Now - p.SubscrAt).TotalDays;
                    sb.Append(":_mt_subs:").Append(left >= 0 ? p.SubscrId : 0).Append(":_mt_subd:").Append(Math.Max(0, left));
                }
                if (p.FbId.Length > 1) sb.Append(":_fbid:").Append(p.FbId);
                // _fbreg 0 until the player has linked a Facebook id: the client then pays FBLoginPrize at its first sign-in.
                sb.Append(":_fbreg:").Append(p.FbId.Length > 1 ? "1" : "0");
            }
            sb.Append(":_mt_rt:").Append(MatchesRestoreLeft(p));
            string schemes;
            sb.Append(":_schm:").Append(p.Saved.TryGetValue("_schm", out schemes) && schemes.Length > 1 ? schemes.Replace(":", "") : "non");
            return sb.ToString();
        }

        /// <summary>Seconds until matches restore: 0 unless the player's last progress had none left.</summary>
        int MatchesRestoreLeft(Player p)
        {
            if (p.SavedInt("_mt_cn", 1) > 0) return 0;
            double passed = p.MatchesDtime + (DateTime.Now - p.ProgressAt).TotalSeconds;
            return Math.Max(0, matchesRestoreSeconds - (int)passed);
        }

        // ---- long poll ----

        async Task<string> Listen(string token)
        {
            Player p;
            var mine = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (gate)
            {
                if (!TryPlayer(token, out p) || !p.LoggedIn) return "need_login";
                p.LastPoll = DateTime.Now;
                if (p.Outbox.Count > 0) return p.Outbox.Dequeue();
                if (p.Poll != null) p.Poll.TrySetResult(true); // an older poll answers "" and keeps its hands off the queue
                p.Poll = mine;
            }
            await Task.WhenAny(mine.Task, Task.Delay(TimeSpan.FromSeconds(PollHoldSeconds)));
            lock (gate)
            {
                if (p.Poll != mine) return "";
                p.Poll = null;
                p.LastPoll = DateTime.Now;
                if (!p.LoggedIn) return "need_login";
                return p.Outbox.Count > 0 ? p.Outbox.Dequeue() : "";
            }
        }

        /// <summary>Queues a poll message: a JSON object whose every value is a string (the client casts them to string).</summary>
        void Send(Player p, params string[] keyValues)
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                if (i > 0) sb.Append(',');
                sb.Append(JsonString(keyValues[i])).Append(':').Append(JsonString(keyValues[i + 1]));
            }
            p.Outbox.Enqueue(sb.Append('}').ToString());
            if (p.Poll != null) p.Poll.TrySetResult(true);
        }

        static string JsonString(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        // ---- helpers ----

        bool TryPlayer(string token, out Player p)
        {
            p = null;
            int id;
            return int.TryParse(token, out id) && byId.TryGetValue(id, out p);
        }

        static string Field(Dictionary<string, string> form, string name)
        {
            string v;
            return form.TryGetValue(name, out v) ? v : "";
        }

        /// <summary>Reads WWWForm fields: urlencoded (or multipart) body, plus the query string. Empty names are skipped.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            string body = "";
            if (req.HasEntityBody)
                using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
                    body = r.ReadToEnd();
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data") && b >= 0)
            {
                string boundary = "--" + type.Substring(b + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int head = part.IndexOf("\r\n\r\n");
                    int n = part.IndexOf("name=\"");
                    if (head < 0 || n < 0 || n > head) continue;
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(head + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    if (name.Length > 0) form[name] = value;
                }
            }
            else
                AddPairs(form, body);
            AddPairs(form, req.Url.Query.TrimStart('?'));
            return form;
        }

        static void AddPairs(Dictionary<string, string> form, string text)
        {
            foreach (string pair in text.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                if (name.Length > 0 && !form.ContainsKey(name))
                    form[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }
    }
}
