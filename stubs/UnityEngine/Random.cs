// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // max exclusive, as in Unity
        public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
        // max inclusive, as in Unity
        public static float Range(float min, float max) { return min + value * (max - min); }
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        internal static void Reset() { rng = new System.Random(); }
    }
}
