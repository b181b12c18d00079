// Stand-in for the UnityEngine engine: WWW, WWWForm and UnityWebRequest. Requests are real HTTP
// requests (System.Net.Http); the setting GAME_SERVICES_URL, when set, replaces the scheme, host
// and port of every http(s) address, keeping its path and query. file:// addresses are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // What a finished request brought back.
    internal sealed class HttpResult
    {
        public byte[] data = new byte[0];
        public long code;
        public string error;
        public bool networkError;
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

        internal static string Rewrite(string url)
        {
            string over = Environment.GetEnvironmentVariable("GAME_SERVICES_URL");
            if (string.IsNullOrEmpty(over) || !Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != "http" && u.Scheme != "https"))
                return url;
            var b = new Uri(over);
            return new UriBuilder(u) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri.ToString();
        }

        internal static Task<HttpResult> Send(string method, string url, HttpContent content, IDictionary<string, string> headers)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                var r = new HttpResult();
                try { r.data = File.ReadAllBytes(new Uri(url).LocalPath); r.code = 200; }
                catch (Exception e) { r.error = e.Message; r.networkError = true; }
                return Task.FromResult(r);
            }
            return SendHttp(method, Rewrite(url), content, headers);
        }

        static async Task<HttpResult> SendHttp(string method, string url, HttpContent content, IDictionary<string, string> headers)
        {
            var r = new HttpResult();
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                if (headers != null)
                    foreach (var h in headers)
                        if (!h.Key.Equals("Accept-Encoding", StringComparison.OrdinalIgnoreCase) && !req.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await client.SendAsync(req).ConfigureAwait(false);
                r.code = (long)resp.StatusCode;
                r.data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                r.error = e.InnerException?.Message ?? e.Message;
                r.networkError = true;
            }
            return r;
        }
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    // Held back by the host until the response is in, then completed at the start of a frame.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest r, Task t) : base(() => { })
        {
            webRequest = r;
            allowSceneActivation = false;
            t.ContinueWith(_ => allowSceneActivation = true);
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url, method;
        /// <summary>
        /// Present for every request here, while Unity's two-argument constructor attaches no
        /// download handler and leaves this null.
        /// </summary>
        public DownloadHandler downloadHandler = new DownloadHandler();
        HttpContent content;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task<HttpResult> task;
        HttpResult done;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST") { content = form.Content() };
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns another operation over the same request, where Unity throws
            // because the request was already sent.
            task ??= Http.Send(method, url, content, headers);
            return new UnityWebRequestAsyncOperation(this, task);
        }

        HttpResult Done
        {
            get
            {
                if (done == null && task != null && task.IsCompleted)
                {
                    done = task.Result;
                    downloadHandler.bytes = done.data;
                }
                return done;
            }
        }
        public bool isDone => Done != null;
        public long responseCode => Done?.code ?? 0;
        public string error => Done?.error;
        public bool isNetworkError => Done != null && done.networkError;
        public bool isHttpError => Done != null && !done.networkError && done.error != null;
        public Result result => Done == null ? Result.InProgress : done.networkError ? Result.ConnectionError : done.error != null ? Result.ProtocolError : Result.Success;

        public void Dispose() => content?.Dispose();
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> fields = new List<(string, byte[], string, string)>();
        bool files;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files = true;
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        // Without files the form goes url-encoded, with files as multipart/form-data.
        internal HttpContent Content()
        {
            if (!files)
                return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, Encoding.UTF8.GetString(f.data))));
            var m = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                var part = new ByteArrayContent(f.data);
                if (f.file != null)
                {
                    part.Headers.TryAddWithoutValidation("Content-Type", f.type);
                    m.Add(part, f.name, f.file);
                }
                else m.Add(part, f.name);
            }
            return m;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly System.Threading.Tasks.Task<HttpResult> task;
        HttpResult done;
        Texture2D tex;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Http.Send(postData == null ? "GET" : "POST", url, postData == null ? null : new System.Net.Http.ByteArrayContent(postData), headers);
        }

        public string url { get; }
        HttpResult Done => done ??= task.IsCompleted ? task.Result : null;
        public bool isDone => Done != null;
        public override bool keepWaiting => !isDone;
        public string error => Done?.error;
        public byte[] bytes => Done?.data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        // Blocks until the request has finished, as reading a texture of an unfinished WWW does.
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    task.Wait();
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }
    }
}
