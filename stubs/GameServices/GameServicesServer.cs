// Stand-in for the game's web services (status, version, online and block lists, bug reports and their
// responses, analytics, save/log/screenshot uploads): an HTTP server on 127.0.0.1.
// GET /P?k=v answers www/P@v if that file exists, else www/P, else 404. POST answers www/P if it exists,
// else an empty 200. Every request is recorded under the data folder as NNNN-METHOD-path/ with
// request.txt (method and url), body (raw, if any) and form/<field> (each form field or upload).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public class GameServicesServer
{
    HttpListener listener;
    Task loop;
    int count;
    public int Port { get; private set; }
    public string WwwDir { get; private set; }
    public string DataDir { get; private set; }
    public string Url => "http://127.0.0.1:" + Port;

    public static string DefaultWwwDir => Path.Combine(AppContext.BaseDirectory, "www");

    /// <summary>Port 0 picks a free port; wwwDir null serves the www folder shipped beside the server.</summary>
    public void Start(int port, string wwwDir = null, string dataDir = null)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        WwwDir = wwwDir ?? DefaultWwwDir;
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-services-" + port);
        Directory.CreateDirectory(DataDir);
        count = Directory.GetDirectories(DataDir).Length;
        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        loop = Task.Run(Serve);
    }

    public void Stop()
    {
        if (listener == null) return;
        listener.Close();
        try { loop.Wait(2000); } catch (AggregateException) { }
        listener = null;
    }

    async Task Serve()
    {
        while (listener != null && listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception e) { Console.Error.WriteLine("GameServices: " + e.Message); }
            finally { ctx.Response.Close(); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/');
        byte[] body;
        using (MemoryStream ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
        Record(req, path, body);

        string file = null;
        if (!path.Contains("..") && path != "")
        {
            string basePath = Path.Combine(WwwDir, path);
            if (req.HttpMethod == "GET")
                foreach (string key in req.QueryString.AllKeys)
                {
                    string value = req.QueryString[key];
                    if (value != null && value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !value.Contains("..") && File.Exists(basePath + "@" + value))
                    {
                        file = basePath + "@" + value;
                        break;
                    }
                }
            if (file == null && File.Exists(basePath)) file = basePath;
        }
        if (file == null && req.HttpMethod == "GET")
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        byte[] reply = file == null ? new byte[0] : File.ReadAllBytes(file);
        ctx.Response.ContentType = "text/plain";
        ctx.Response.ContentLength64 = reply.Length;
        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
    }

    void Record(HttpListenerRequest req, string path, byte[] body)
    {
        string name = Interlocked.Increment(ref count).ToString("D4") + "-" + req.HttpMethod + "-" + Safe(path);
        string dir = Path.Combine(DataDir, name);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "request.txt"), req.HttpMethod + " " + req.Url.PathAndQuery + "\n");
        if (body.Length > 0) File.WriteAllBytes(Path.Combine(dir, "body"), body);
        Dictionary<string, byte[]> fields = ParseForm(req.ContentType, body);
        if (fields.Count == 0) return;
        string formDir = Path.Combine(dir, "form");
        Directory.CreateDirectory(formDir);
        foreach (KeyValuePair<string, byte[]> f in fields)
            File.WriteAllBytes(Path.Combine(formDir, Safe(f.Key)), f.Value);
    }

    static string Safe(string s)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in s) sb.Append(char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_');
        return sb.ToString().Trim('.');
    }

    static Dictionary<string, byte[]> ParseForm(string contentType, byte[] body)
    {
        Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>();
        if (contentType == null) return fields;
        if (contentType.StartsWith("application/x-www-form-urlencoded"))
        {
            foreach (string pair in Encoding.ASCII.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(kv[0])] = Encoding.UTF8.GetBytes(kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "");
            }
        }
        else if (contentType.StartsWith("multipart/form-data"))
        {
            int b = contentType.IndexOf("boundary=");
            if (b < 0) return fields;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"'));
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2;
                int next = IndexOf(body, boundary, start);
                if (next < 0) break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headerEnd < 0 || headerEnd > next) break;
                string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                Match n = Regex.Match(headers, "[;\\s]name=\"?([^\";\\r\\n]*)");
                if (n.Success)
                {
                    string fieldName = n.Groups[1].Value;
                    int dataStart = headerEnd + 4, dataEnd = next - 2;
                    fields[fieldName] = body.AsSpan(dataStart, Math.Max(0, dataEnd - dataStart)).ToArray();
                }
                pos = next;
            }
        }
        return fields;
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        return from > data.Length ? -1 : data.AsSpan(from).IndexOf(pattern) is int i && i >= 0 ? i + from : -1;
    }
}
