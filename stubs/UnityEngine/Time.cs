// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
namespace UnityEngine
{
    // Simulated clock: EngineHost.Frame/FixedStep advance it, so runs are deterministic.
    public static class Time
    {
        static double time_, unscaled, fixedTime_, levelStart;
        static float delta, unscaledDelta;
        static bool inFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float time => (float)timeExact;
        internal static double timeExact => inFixed ? fixedTime_ : time_;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float fixedTime => (float)fixedTime_;
        /// <summary>
        /// Counts simulated unscaled time advanced by Advance, not the real wall-clock time Unity
        /// reports.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;

        internal static double nextFrameTime(float dt) { return time_ + dt * timeScale; }
        internal static double fixedTimeExact => fixedTime_;

        internal static void Advance(float dt)
        {
            unscaledDelta = dt;
            delta = dt * timeScale;
            time_ += delta;
            unscaled += dt;
            frameCount++;
        }

        internal static void BeginFixed() { fixedTime_ += fixedDeltaTime * (timeScale > 0f ? 1f : 0f); inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
        internal static void LevelLoaded() { levelStart = time_; }

        internal static void Reset()
        {
            time_ = unscaled = fixedTime_ = levelStart = 0;
            delta = unscaledDelta = 0f;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
