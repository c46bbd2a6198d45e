// Stand-in for the Unity engine (UnityEngine.SceneManagement): plain replacement so the game's scripts run without Unity.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    // The host builds the scenes' content; it names the build list and listens to sceneLoaded.
    public static class SceneManager
    {
        static Scene active = new Scene("", 0);

        public static string[] buildScenes = new string[0];
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }
        public static void SetActiveSceneForHost(string name, int buildIndex) { active = new Scene(name, buildIndex); }

        public static void LoadScene(string sceneName) { Load(new Scene(sceneName, Array.IndexOf(buildScenes, sceneName))); }
        public static void LoadScene(int sceneBuildIndex)
        {
            Load(new Scene(sceneBuildIndex >= 0 && sceneBuildIndex < buildScenes.Length ? buildScenes[sceneBuildIndex] : "", sceneBuildIndex));
        }

        /// <summary>
        /// Loading happens during the call itself, while Unity finishes a LoadScene only in the
        /// next frame.
        /// </summary>
        static void Load(Scene scene)
        {
            foreach (var g in GameObject.SceneObjects())
                if (g.transform.parent == null && !g.dontDestroyOnLoad) Object.Destroy(g);
            active = scene;
            Time.LevelLoaded();
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void Reset() { active = new Scene("", 0); buildScenes = new string[0]; sceneLoaded = null; }
    }
}
