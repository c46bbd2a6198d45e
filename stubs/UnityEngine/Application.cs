// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // What the scripts asked for, for the host and tests to read.
        public static int QuitCalled { get; private set; }
        public static string LastOpenedURL { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                var path = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { QuitCalled++; }
        public static void OpenURL(string url) { LastOpenedURL = url; }

        internal static void Reset() { QuitCalled = 0; LastOpenedURL = null; }
    }
}
