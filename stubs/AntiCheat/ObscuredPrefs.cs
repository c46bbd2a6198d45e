// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs): plain prefs on top of UnityEngine.PlayerPrefs.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // Ints and bools are stored as ints, floats as floats; longs, colours and byte arrays as strings.
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Keys are stored under their own names and altered values go unnoticed. The toolkit's
        /// ObscuredPrefs encrypts them and can report saved data that was edited by hand.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }

        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

        public static long GetLong(string key, long defaultValue = 0L)
        {
            long v;
            return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }
        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static Color GetColor(string key, Color defaultValue = default(Color))
        {
            string[] p = PlayerPrefs.GetString(key, "").Split(';');
            if (p.Length != 4) return defaultValue;
            float[] c = new float[4];
            for (int i = 0; i < 4; i++)
                if (!float.TryParse(p[i], NumberStyles.Float, CultureInfo.InvariantCulture, out c[i])) return defaultValue;
            return new Color(c[0], c[1], c[2], c[3]);
        }
        public static void SetColor(string key, Color value)
        {
            PlayerPrefs.SetString(key, string.Join(";", new[] { value.r, value.g, value.b, value.a }.Select(f => f.ToString("R", CultureInfo.InvariantCulture))));
        }

        public static byte[] GetByteArray(string key)
        {
            string s = PlayerPrefs.GetString(key, "");
            try { return Convert.FromBase64String(s); } catch (FormatException) { return new byte[0]; }
        }
        public static void SetByteArray(string key, byte[] value) { PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0])); }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
    }
}
