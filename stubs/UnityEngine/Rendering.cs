// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D11 = 2, Vulkan = 21 }
}

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public static class SystemInfo
    {
        /// <summary>
        /// Unlike Unity, where this property is read-only and reports the device actually in use,
        /// this stub returns a fixed OpenGLES3 until it is assigned, and EngineHost.Cleared puts
        /// that value back.
        /// </summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = Rendering.GraphicsDeviceType.OpenGLES3;
        static SystemInfo() { EngineHost.Cleared += () => graphicsDeviceType = Rendering.GraphicsDeviceType.OpenGLES3; }
    }

    public static class RenderSettings
    {
        public static float fogDensity = 0.01f;
        static RenderSettings() { EngineHost.Cleared += () => fogDensity = 0.01f; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// Nothing is drawn: each Gizmos call only appends a record here, with the colour current
        /// at the time of the call, and Unity has no such list.
        /// </summary>
        public static readonly List<(string what, Vector3 a, Vector3 b, float radius, Color color)> Drawn = new List<(string, Vector3, Vector3, float, Color)>();
        static Gizmos() { EngineHost.Cleared += () => { Drawn.Clear(); color = Color.white; }; }
        public static void DrawLine(Vector3 from, Vector3 to) { Drawn.Add(("DrawLine", from, to, 0f, color)); }
        public static void DrawWireSphere(Vector3 center, float radius) { Drawn.Add(("DrawWireSphere", center, center, radius, color)); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Any name gives a shader, made on first request and reused after that, whereas Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        internal Renderer owner;
        public Shader shader;
        public Vector2 mainTextureScale = Vector2.one;
        public Vector2 mainTextureOffset = Vector2.zero;

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<int, object>(source.props);
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
        }

        T Get<T>(int id, T fallback) { object v; return props.TryGetValue(id, out v) ? (T)v : fallback; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(int id, float v) { props[id] = v; }
        public void SetFloat(string name, float v) { props[Shader.PropertyToID(name)] = v; }
        public float GetFloat(int id) { return Get(id, 0f); }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
        public void SetColor(string name, Color v) { props[Shader.PropertyToID(name)] = v; }
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), Color.white); }
        public void SetVector(int id, Vector4 v) { props[id] = v; }
        public Vector4 GetVector(int id) { return Get(id, Vector4.zero); }
        public void SetTexture(string name, Texture v) { props[Shader.PropertyToID(name)] = v; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; }
        }

        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }

        // Reading material(s) gives this renderer its own copies, as Unity does.
        Material Own(Material m)
        {
            if (m == null || m.owner == this) return m;
            return new Material(m) { name = m.name + " (Instance)", owner = this };
        }

        public Material material
        {
            get { Material m = Own(sharedMaterial); if (m != sharedMaterial) sharedMaterial = m; return m; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { Material[] m = new Material[mats.Length]; for (int i = 0; i < m.Length; i++) m[i] = Own(mats[i]); mats = m; return (Material[])m.Clone(); }
            set { mats = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        internal Color[] pixels;
        internal int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Allocate(int width, int height, Color fill)
        {
            w = width; h = height;
            pixels = new Color[w * h];
            if (fill != default(Color)) for (int i = 0; i < pixels.Length; i++) pixels[i] = fill;
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored, so the stub keeps only one level of pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height, Opaque ? Color.black : default(Color));
        }

        bool Opaque { get { return format == TextureFormat.RGB24; } }
        Color Store(Color c) { if (Opaque) c.a = 1f; return c; }

        public Color GetPixel(int x, int y) { return pixels[((y % h) + h) % h * w + ((x % w) + w) % w]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = Store(color);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels: array size does not match the texture");
            for (int i = 0; i < colors.Length; i++) pixels[i] = Store(colors[i]);
        }

        // Pixels live in memory only, so there is nothing to upload.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Texture src = RenderTexture.active;
            if (src == null) throw new InvalidOperationException("ReadPixels: no active RenderTexture");
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (sx + x >= 0 && sy + y >= 0 && sx + x < src.w && sy + y < src.h)
                        SetPixel(destX + x, destY + y, src.pixels[(sy + y) * src.w + sx + x]);
        }

        // Unity keeps the first row at the bottom; image files keep it at the top.
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { img = null; }
            if (img == null)
            {
                // Unreadable data leaves a plain red 8x8 texture in this stub, where Unity loads a
                // red question-mark image.
                Allocate(8, 8, new Color(1f, 0f, 0f, 1f));
                return false;
            }
            Allocate(img.Width, img.Height, default(Color));
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = Store(new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]));
                }
            return true;
        }

        byte[] Raw(out StbImageWriteSharp.ColorComponents comp)
        {
            int n = Opaque ? 3 : 4;
            comp = Opaque ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            byte[] raw = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int d = (y * w + x) * n;
                    raw[d] = c.r; raw[d + 1] = c.g; raw[d + 2] = c.b;
                    if (n == 4) raw[d + 3] = c.a;
                }
            return raw;
        }

        public byte[] EncodeToPNG()
        {
            StbImageWriteSharp.ColorComponents comp;
            byte[] raw = Raw(out comp);
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(raw, w, h, comp, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            StbImageWriteSharp.ColorComponents comp;
            byte[] raw = Raw(out comp);
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(raw, w, h, comp, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;

        static RenderTexture() { EngineHost.Cleared += () => active = null; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.depth = depth;
            this.format = format;
            Allocate(width, height, default(Color));
        }

        /// <summary>
        /// Each call builds a new zero-filled texture, where Unity hands out textures from a pool
        /// it reuses.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp) active = null;
            temp.pixels = new Color[0];
            temp.w = temp.h = 0;
        }
    }

    public static class Graphics
    {
        // Copies the source pixels onto the destination, scaled by nearest pixel.
        public static void Blit(Texture source, RenderTexture dest)
        {
            // A null destination does nothing here, while Unity draws to the screen.
            if (dest == null || source == null || source.w == 0 || source.h == 0) return;
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    dest.pixels[y * dest.w + x] = source.pixels[(y * source.h / dest.h) * source.w + x * source.w / dest.w];
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        int[] tris = new int[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        internal MeshFilter owner;

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", verts = verts, norms = norms, tris = tris };
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this) { sharedMesh = sharedMesh.Copy(); sharedMesh.owner = this; }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        float[] cullDistances = new float[32];

        public float[] layerCullDistances { get { return (float[])cullDistances.Clone(); } set { cullDistances = (float[])value.Clone(); } }

        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float sw = targetTexture != null ? targetTexture.width : Screen.width;
            float sh = targetTexture != null ? targetTexture.height : Screen.height;
            float halfH = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * sw / sh;
            Vector3 local = new Vector3((position.x / sw * 2f - 1f) * halfW, (position.y / sh * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public LightRenderMode renderMode;
        public int cullingMask = -1;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
        public Color color = Color.white;
    }

    public class Projector : Behaviour { }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        // Position and scale are fractions of the screen; the inset adds pixels, as Unity lays it out.
        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 p = transform.position, s = transform.localScale;
            float x = p.x * Screen.width - s.x * Screen.width * 0.5f + pixelInset.x;
            float y = p.y * Screen.height - s.y * Screen.height * 0.5f + pixelInset.y;
            float rw = s.x * Screen.width + pixelInset.width, rh = s.y * Screen.height + pixelInset.height;
            return screenPosition.x >= x && screenPosition.x < x + rw && screenPosition.y >= y && screenPosition.y < y + rh;
        }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public class TerrainData : Object
    {
        float[,,] maps;

        public TerrainData() : this(16, 1) { }

        public TerrainData(int alphamapResolution, int alphamapLayers)
        {
            maps = new float[alphamapResolution, alphamapResolution, alphamapLayers];
        }

        public int alphamapWidth { get { return maps.GetLength(1); } }
        public int alphamapHeight { get { return maps.GetLength(0); } }
        public int alphamapLayers { get { return maps.GetLength(2); } }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] r = new float[height, width, alphamapLayers];
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                    for (int k = 0; k < alphamapLayers; k++)
                        r[i, j, k] = maps[y + i, x + j, k];
            return r;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int i = 0; i < map.GetLength(0); i++)
                for (int j = 0; j < map.GetLength(1); j++)
                    for (int k = 0; k < Math.Min(map.GetLength(2), alphamapLayers); k++)
                        maps[y + i, x + j, k] = map[i, j, k];
        }
    }
}
