// Replacement of the game's skin and update web servers: a small HTTP server on loopback (upload.php, cache/<name>.jpg, online/version.txt).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class SkinServer
{
    HttpListener listener;
    readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>();

    public string BaseUrl { get; private set; }
    // Served as online/version.txt; 404 while null.
    public string VersionJson;

    // Starts on the port (0 picks a free one) and returns the base url, e.g. "http://127.0.0.1:5123".
    public string Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Task.Run(Serve);
        return BaseUrl;
    }

    public void Stop()
    {
        if (listener == null) return;
        listener.Close();
        listener = null;
    }

    // The stored image under cache/<name>.jpg, or null.
    public byte[] Get(string name) { byte[] b; return cache.TryGetValue(name, out b) ? b : null; }
    public void Put(string name, byte[] jpg) { cache[name] = jpg; }

    async Task Serve()
    {
        HttpListener l = listener;
        while (l != null && l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await l.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception e) { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        string method = ctx.Request.HttpMethod;
        if (method == "POST" && path == "upload.php")
        {
            Dictionary<string, byte[]> form = ReadForm(ctx.Request);
            string player = Text(form, "playerId"), car = Text(form, "carId");
            if (string.IsNullOrEmpty(player) || string.IsNullOrEmpty(car) || player.IndexOfAny(new[] { '/', '\\' }) >= 0 || car.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                Reply(ctx, 400, "text/plain", Encoding.UTF8.GetBytes("missing playerId or carId"));
                return;
            }
            string name = player + "-" + car;
            byte[] tex;
            if (form.TryGetValue("tex", out tex) && tex.Length > 0)
            {
                cache[name] = tex;
                Reply(ctx, 200, "text/plain", Encoding.UTF8.GetBytes("cache/" + name + ".jpg"));
            }
            else
            {
                Reply(ctx, 400, "text/plain", Encoding.UTF8.GetBytes("missing tex"));
            }
            return;
        }
        if (method == "GET" && path.StartsWith("cache/") && path.EndsWith(".jpg"))
        {
            byte[] jpg = Get(Uri.UnescapeDataString(path.Substring(6, path.Length - 10)));
            if (jpg != null) Reply(ctx, 200, "image/jpeg", jpg);
            else Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            return;
        }
        if (method == "GET" && path == "online/version.txt" && VersionJson != null)
        {
            Reply(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(VersionJson));
            return;
        }
        Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
    }

    static string Text(Dictionary<string, byte[]> form, string key)
    {
        byte[] b;
        return form.TryGetValue(key, out b) ? Encoding.UTF8.GetString(b) : null;
    }

    static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }

    // Url-encoded or multipart/form-data fields, by name.
    static Dictionary<string, byte[]> ReadForm(HttpListenerRequest req)
    {
        var form = new Dictionary<string, byte[]>();
        var ms = new MemoryStream();
        req.InputStream.CopyTo(ms);
        byte[] body = ms.ToArray();
        string type = req.ContentType ?? "";
        int bi = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && bi >= 0)
        {
            byte[] delim = Encoding.ASCII.GetBytes("--" + type.Substring(bi + 9).Trim('"'));
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, delim, start);
                if (next < 0) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int ni = head.IndexOf("name=\"", StringComparison.Ordinal);
                if (ni >= 0)
                {
                    string name = head.Substring(ni + 6, head.IndexOf('"', ni + 6) - ni - 6);
                    int dataStart = headEnd + 4, dataEnd = next - 2;
                    byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    form[name] = data;
                }
                pos = next;
            }
        }
        else
        {
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                int e = pair.IndexOf('=');
                if (e <= 0) continue;
                form[WebUtility.UrlDecode(pair.Substring(0, e))] = Encoding.UTF8.GetBytes(WebUtility.UrlDecode(pair.Substring(e + 1)));
            }
        }
        return form;
    }

    static int IndexOf(byte[] hay, byte[] needle, int from)
    {
        for (int i = from; i <= hay.Length - needle.Length; i++)
        {
            int j = 0;
            while (j < needle.Length && hay[i + j] == needle[j]) j++;
            if (j == needle.Length) return i;
        }
        return -1;
    }
}
