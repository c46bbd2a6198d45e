// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() { return text; }
    }

    // Assets the host registered under a path, else files shipped under <AppContext.BaseDirectory>/Resources/.
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        // A registered GameObject becomes a prefab: out of the scene, never active itself.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject g) g.MarkAsset();
            registered[path] = asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (registered.TryGetValue(path, out var asset) && asset && type.IsInstanceOfType(asset)) return asset;
            if (!loaded.TryGetValue(path, out asset)) loaded[path] = asset = LoadFile(path);
            return asset && type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadFile(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            var bytes = File.ReadAllBytes(file);
            Object result;
            if (imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(bytes)) return null;
                result = tex;
            }
            else result = new TextAsset(bytes);
            result.name = Path.GetFileName(path);
            return result;
        }

        /// <summary>
        /// Does nothing and returns void, where Unity unloads assets that are no longer referenced
        /// and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        internal static void Reset() { registered.Clear(); loaded.Clear(); }
    }
}
