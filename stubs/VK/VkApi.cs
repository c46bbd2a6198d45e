// Stand-in for the VK Unity plugin (com.playGenesis.VkUnityPlugin): a local VK that answers the API methods the game calls.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKToken
    {
        public string access_token;
        public string user_id;
    }

    public class VkError
    {
        public int error_code;
        public string error_msg;
    }

    public class VkResponseRaw
    {
        public string text;
        public VkError ei;
    }

    public class WallPost
    {
        public int post_id;
        public string owner_id;
        public string attachments;
        public string message;
        public byte[] photo;
    }

    public class VkApi
    {
        const string UploadUrl = "https://pu.vk.local/upload.php?server=";

        class Upload { public int server; public string photo; public string hash; public byte[] data; public int id; }

        static readonly List<Upload> uploads = new List<Upload>();

        public static VkApi VkApiInstance { get; } = new VkApi();
        public static VKToken currentToken;
        // The user the local login signs in as.
        public static string LocalUserId = "1";
        public static readonly List<string> Requests = new List<string>();
        public static readonly List<WallPost> WallPosts = new List<WallPost>();
        // The host makes the next call of this API method answer with an error.
        public static string FailNext;

        static VkApi()
        {
            EngineHost.Cleared += () => { currentToken = null; LocalUserId = "1"; uploads.Clear(); Requests.Clear(); WallPosts.Clear(); FailNext = null; };
        }

        public bool isUserLoggedIn { get { return currentToken != null; } }

        public void Login()
        {
            // Sign-in here is immediate and needs no user action, while a real VK login goes
            // through VK's authorization page.
            currentToken = new VKToken { user_id = LocalUserId, access_token = "local-" + Guid.NewGuid().ToString("N") };
        }

        public void Call(string request, Action<VkResponseRaw, object[]> callback, object[] args = null)
        {
            Requests.Add(request);
            int q = request.IndexOf('?');
            string method = q < 0 ? request : request.Substring(0, q);
            var p = new Dictionary<string, string>();
            if (q >= 0)
                foreach (string pair in request.Substring(q + 1).Split('&'))
                {
                    int e = pair.IndexOf('=');
                    if (e > 0) p[pair.Substring(0, e)] = pair.Substring(e + 1).Trim('"');
                }
            VkResponseRaw r = method == FailNext ? Error(10, "Internal server error") : Answer(method, p);
            if (method == FailNext) FailNext = null;
            // The callback runs before Call returns, whereas a real API call answers only after a
            // network round trip.
            if (callback != null) callback(r, args);
        }

        public void UploadToserverCall(string url, Action<VkResponseRaw, object[]> callback, byte[] data, string fileName, string mimeType, object[] args = null)
        {
            Requests.Add(url);
            VkResponseRaw r;
            int server;
            if (url == null || !url.StartsWith(UploadUrl) || !int.TryParse(url.Substring(UploadUrl.Length).Split('&')[0], out server) || data == null || data.Length == 0)
            {
                r = Error(100, "One of the parameters specified was missing or invalid: upload");
            }
            else
            {
                var u = new Upload { server = server, hash = Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(), data = data };
                u.photo = fileName + ":" + u.hash.Substring(0, 10);
                uploads.Add(u);
                r = Ok(new { server = u.server, photo = u.photo, hash = u.hash });
            }
            if (callback != null) callback(r, args);
        }

        VkResponseRaw Answer(string method, Dictionary<string, string> p)
        {
            if (currentToken == null) return Error(5, "User authorization failed: no access_token passed.");
            string uid = currentToken.user_id;
            switch (method)
            {
                case "photos.getWallUploadServer":
                    return Ok(new { response = new { upload_url = UploadUrl + (uploads.Count + 1) + "&user_id=" + uid, album_id = -14, user_id = uid } });
                case "photos.saveWallPhoto":
                {
                    Upload u = uploads.Find(x => x.id == 0 && x.hash == Get(p, "hash") && x.server.ToString() == Get(p, "server") && x.photo == Get(p, "photo"));
                    if (u == null) return Error(100, "One of the parameters specified was missing or invalid: photo");
                    u.id = uploads.IndexOf(u) + 1;
                    return Ok(new { response = new[] { new { id = u.id, album_id = -14, owner_id = uid } } });
                }
                case "wall.post":
                {
                    string att = Get(p, "attachments");
                    Upload u = uploads.Find(x => x.id != 0 && att == "photo" + uid + "_" + x.id);
                    // Here owner_id must equal the signed-in user, so a post that leaves it out or
                    // targets any other wall is refused; the VK API posts to the current user's
                    // wall when owner_id is left out.
                    if (Get(p, "owner_id") != uid || (att != "" && u == null)) return Error(100, "One of the parameters specified was missing or invalid: attachments");
                    var post = new WallPost { post_id = WallPosts.Count + 1, owner_id = uid, attachments = att, message = Get(p, "message"), photo = u == null ? null : u.data };
                    WallPosts.Add(post);
                    return Ok(new { response = new { post_id = post.post_id } });
                }
                default:
                    return Error(3, "Unknown method passed.");
            }
        }

        static string Get(Dictionary<string, string> p, string key) { string v; return p.TryGetValue(key, out v) ? v : ""; }

        static VkResponseRaw Ok(object body) { return new VkResponseRaw { text = JsonSerializer.Serialize(body) }; }

        static VkResponseRaw Error(int code, string msg)
        {
            var e = new VkError { error_code = code, error_msg = msg };
            return new VkResponseRaw { ei = e, text = JsonSerializer.Serialize(new { error = new { error_code = code, error_msg = msg } }) };
        }
    }
}
