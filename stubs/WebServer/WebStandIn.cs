// Stand-in for the game's two web services, on 127.0.0.1 (HttpListener): the analytics endpoint that
// GARROTIX.Tracking.RequestStream calls (GET /track/?data=<base64 JSON event or array of events>[&verbose=1],
// answers 1 / 0, or {"status":..,"error":..} when verbose) and the studio's sin-report form that
// SituationWatcherView posts (POST .../reportSin.php, form fields). Records and prints each event and report.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace WebServer
{
    public sealed class TrackedEvent
    {
        public string name;
        public JsonElement properties;
        public string Prop(string key) => properties.ValueKind == JsonValueKind.Object && properties.TryGetProperty(key, out var v)
            ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
        public override string ToString() => name + " " + properties.GetRawText();
    }

    public sealed class WebStandIn : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public int port { get; }
        public string address => "http://127.0.0.1:" + port;
        public readonly List<TrackedEvent> events = new List<TrackedEvent>();
        public readonly List<Dictionary<string, string>> reports = new List<Dictionary<string, string>>();

        public WebStandIn(int port = 0)
        {
            if (port == 0) { var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
            this.port = port;
            listener.Prefixes.Add(address + "/");
        }

        public WebStandIn Start()
        {
            listener.Start();
            new Thread(() => { while (listener.IsListening) { try { Serve(listener.GetContext()); } catch (Exception) { } } }) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose() { if (listener.IsListening) listener.Stop(); listener.Close(); }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath, answer;
            int code = 200;
            if (path.TrimEnd('/') == "/track")
            {
                bool verbose = req.QueryString["verbose"] == "1";
                string error = Track(req.QueryString["data"]);
                answer = verbose ? JsonSerializer.Serialize(new Dictionary<string, object> { ["status"] = error == null ? 1 : 0, ["error"] = error })
                                 : error == null ? "1" : "0";
            }
            else if (path.EndsWith("/reportSin.php") && req.HttpMethod == "POST")
            {
                string body = new System.IO.StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                var fields = new Dictionary<string, string>();
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string Dec(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
                    fields[Dec(eq < 0 ? pair : pair[..eq])] = eq < 0 ? "" : Dec(pair[(eq + 1)..]);
                }
                lock (reports) reports.Add(fields);
                Console.WriteLine("report " + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)));
                answer = "OK";
            }
            else { code = 404; answer = "Not Found"; }
            var bytes = Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "text/plain";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        string Track(string data)
        {
            JsonElement root;
            try { root = JsonDocument.Parse(Convert.FromBase64String(data ?? "")).RootElement.Clone(); }
            catch (Exception e) when (e is FormatException || e is JsonException) { return "data, missing or invalid"; }
            var list = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray().ToList() : new List<JsonElement> { root };
            if (list.Any(e => e.ValueKind != JsonValueKind.Object || !e.TryGetProperty("event", out var n) || n.ValueKind != JsonValueKind.String))
                return "event, missing or invalid";
            foreach (var e in list)
            {
                var ev = new TrackedEvent { name = e.GetProperty("event").GetString(), properties = e.TryGetProperty("properties", out var p) ? p : default };
                lock (events) events.Add(ev);
                Console.WriteLine("event " + ev);
            }
            return null;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new WebStandIn(args.Length > 0 ? int.Parse(args[0]) : 0).Start();
            Console.WriteLine("listening on " + server.address + " (GAME_WEB=" + server.address + "); Ctrl+C stops");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
