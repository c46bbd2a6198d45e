// Stand-in for iRobi UVPaint: stamps decals into a renderer's main texture, with save and restore of the texture.
using UnityEngine;

namespace iRobi
{
    public class UVPaint_Options
    {
        public Color decalColor = Color.white;
        public float deepAlpha = 1f;
        public float decalSize = 1f;
    }

    // The texture and pixels saved for FullRestore, on the painted renderer's object.
    public class RestoreContainer : MonoBehaviour
    {
        internal Texture texture;
        internal Color[] pixels;
    }

    public static class UVPaint
    {
        public static UVPaint_Options options = new UVPaint_Options();

        static UVPaint() { EngineHost.Cleared += () => options = new UVPaint_Options(); }

        public static void DecalColor(Color color) { options.decalColor = color; }
        public static void Normalized_DeepAlpha(float alpha) { options.deepAlpha = Mathf.Clamp01(alpha); }
        public static void DecalSize(float size) { options.decalSize = size; }

        static Renderer Target(GameObject target)
        {
            return target == null ? null : target.GetComponentInChildren<Renderer>();
        }

        public static void SaveStateForRestore(GameObject target)
        {
            Renderer r = Target(target);
            if (r == null || r.material == null) return;
            RestoreContainer c = r.GetComponent<RestoreContainer>();
            if (c == null) c = r.gameObject.AddComponent<RestoreContainer>();
            c.texture = r.material.mainTexture;
            c.pixels = c.texture != null && c.texture.pixels != null ? (Color[])c.texture.pixels.Clone() : null;
        }

        public static void FullRestore(GameObject target)
        {
            Renderer r = Target(target);
            if (r == null) return;
            RestoreContainer c = r.GetComponent<RestoreContainer>();
            if (c == null) return;
            r.material.mainTexture = c.texture;
            if (c.texture != null && c.pixels != null && c.texture.pixels != null && c.texture.pixels.Length == c.pixels.Length)
                c.pixels.CopyTo(c.texture.pixels, 0);
        }

        // A mesh is taken as spanning its local unit square (-0.5..0.5 in x and y, as a quad) in UV space.
        // Each texel is projected along the decal's forward axis onto the decal's square of side decalSize.
        public static void Create(GameObject target, Vector3 position, Quaternion rotation, Texture decal)
        {
            Renderer r = Target(target);
            if (r == null || r.material == null || decal == null || decal.pixels == null || decal.width == 0) return;
            Texture tex = r.material.mainTexture;
            if (tex == null || tex.pixels == null)
            {
                tex = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                for (int i = 0; i < tex.pixels.Length; i++) tex.pixels[i] = Color.white;
                r.material.mainTexture = tex;
            }
            Transform t = r.transform;
            Quaternion inv = Quaternion.Inverse(rotation);
            float size = Mathf.Max(options.decalSize, 0.0001f);
            Color tint = options.decalColor;
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    Vector3 world = t.TransformPoint(new Vector3((x + 0.5f) / tex.width - 0.5f, (y + 0.5f) / tex.height - 0.5f, 0f));
                    Vector3 d = inv * (world - position);
                    float u = d.x / size + 0.5f, v = d.y / size + 0.5f;
                    if (u < 0f || u >= 1f || v < 0f || v >= 1f) continue;
                    Color s = decal.pixels[(int)(v * decal.height) * decal.width + (int)(u * decal.width)];
                    float a = s.a * tint.a * options.deepAlpha;
                    int k = y * tex.width + x;
                    Color under = tex.pixels[k];
                    tex.pixels[k] = new Color(
                        Mathf.Lerp(under.r, s.r * tint.r, a),
                        Mathf.Lerp(under.g, s.g * tint.g, a),
                        Mathf.Lerp(under.b, s.b * tint.b, a),
                        Mathf.Max(under.a, a));
                }
        }
    }
}
