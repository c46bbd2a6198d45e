// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
namespace UnityEngine
{
    // The host sets the size.
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;

        internal static void Reset() { width = 1280; height = 720; }
    }
}
