// Stand-in for UnityEngine's WWW/WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP (System.Net.Http) sent to GAME_WEB in place of the URL's scheme and host,
// answered on a later frame than the request's, without blocking the player loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
namespace UnityEngine
{
    internal sealed class WebCall
    {
        /// <summary>
        /// Every call here gives up after 20 seconds with the error "Request timeout", whereas
        /// Unity's UnityWebRequest has no timeout by default (its timeout is 0) and WWW has none.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task task;
        readonly int frame = Time.frameCount;
        internal int status;
        internal string error, statusLine;
        internal byte[] bytes = new byte[0];
        internal Dictionary<string, string> headers;

        internal WebCall(string url, string method, byte[] body, string contentType)
        {
            var web = Environment.GetEnvironmentVariable("GAME_WEB");
            if (string.IsNullOrEmpty(web)) { error = "Cannot resolve destination host"; return; }
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) { error = "Malformed URL"; return; }
            var req = new HttpRequestMessage(new HttpMethod(method), web.TrimEnd('/') + uri.PathAndQuery);
            if (body != null) { req.Content = new ByteArrayContent(body); req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType); }
            task = Task.Run(async () =>
            {
                try
                {
                    using var resp = await client.SendAsync(req);
                    bytes = await resp.Content.ReadAsByteArrayAsync();
                    status = (int)resp.StatusCode;
                    statusLine = "HTTP/" + resp.Version + " " + status + " " + resp.ReasonPhrase;
                    headers = new Dictionary<string, string> { ["STATUS"] = statusLine };
                    foreach (var h in resp.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (status >= 400) error = status + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"; }
            });
        }

        internal bool Done() => Time.frameCount > frame && (task == null || task.IsCompleted);
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields) sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public sealed class WWW : CustomYieldInstruction
    {
        readonly WebCall call;
        public WWW(string url) { this.url = url; call = new WebCall(url, "GET", null, null); }
        public WWW(string url, WWWForm form) { this.url = url; call = new WebCall(url, "POST", form.data, form.headers["Content-Type"]); }
        public string url { get; }
        public bool isDone => call.Done();
        public override bool keepWaiting => !isDone;
        public string error => call.Done() ? call.error : null;
        public byte[] bytes => call.Done() ? call.bytes : null;
        public string text => Encoding.UTF8.GetString(bytes);
        public Dictionary<string, string> responseHeaders => call.Done() ? call.headers ?? new Dictionary<string, string>() : null;
    }
}

namespace UnityEngine.Networking
{
    public sealed class DownloadHandler
    {
        internal WebCall call;
        public byte[] data => call?.bytes;
        public string text => call == null ? null : Encoding.UTF8.GetString(call.bytes);
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest req;
        public override bool isDone => req.isDone;
    }

    public sealed class UnityWebRequest : IDisposable
    {
        WebCall call;
        byte[] body;
        string contentType;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Each request gets a download handler here, even one made with this constructor, whereas
        /// Unity's two-argument constructor attaches none and only helpers such as Get add one.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { body = form.data, contentType = form.headers["Content-Type"] };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            call = new WebCall(url, method, body, contentType);
            if (downloadHandler != null) downloadHandler.call = call;
            return new UnityWebRequestAsyncOperation { req = this };
        }
        public bool isDone => call != null && call.Done();
        public string error => isDone ? call.error : null;
        /// <summary>
        /// This body is empty, so the request and its HTTP call are left running, whereas Unity's
        /// Dispose releases the request's resources.
        /// </summary>
        public void Dispose() { }
    }
}
