// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Real HTTP on a background task. GAME_WEB_HOST (e.g. "http://127.0.0.1:5123") replaces the
    // scheme, host and port of every requested URL, keeping path and query.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] _bytes = new byte[0];
        Texture2D _texture;

        public string url { get; }
        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
            }
            catch (Exception e)
            {
                error = e.Message;
                done = true;
                return;
            }
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(() => Send(req));
        }

        static string Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("GAME_WEB_HOST");
            if (string.IsNullOrEmpty(host)) return url;
            return host.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage res = await client.SendAsync(req))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    headers["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    foreach (var h in res.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in res.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    _bytes = await res.Content.ReadAsByteArrayAsync();
                    responseHeaders = headers;
                    if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                req.Dispose();
                done = true;
            }
        }

        public Texture2D texture
        {
            get
            {
                // The texture is built once and cached, so every read returns the same object;
                // Unity's WWW makes a new Texture2D on each read of texture.
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(_bytes);
                }
                return _texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(_bytes); }

        public void Dispose() { _bytes = new byte[0]; _texture = null; }
    }

    // Fields only: url-encoded; with binary data: multipart/form-data.
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> parts = new List<(string, byte[], string, string)>();
        readonly string boundary = "----UnityForm" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) { parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, null)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            parts.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" };
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                for (int i = 0; i < parts.Count; i++)
                {
                    var p = parts[i];
                    if (!multipart)
                    {
                        Write((i > 0 ? "&" : "") + Uri.EscapeDataString(p.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(p.data)));
                        continue;
                    }
                    Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + p.name + "\"");
                    if (p.fileName != null) Write("; filename=\"" + p.fileName + "\"\r\nContent-Type: " + p.mime);
                    Write("\r\n\r\n");
                    ms.Write(p.data, 0, p.data.Length);
                    Write("\r\n");
                }
                if (multipart) Write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
