// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.Detectors): detections are raised by the host.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat
{
    // One running detection: the callback fires once, then the detection stops, as the toolkit's auto-dispose does.
    internal sealed class Detection
    {
        Action callback;
        public bool IsRunning { get { return callback != null; } }

        public Detection() { EngineHost.Cleared += Stop; }
        public void Start(Action onDetected) { callback = onDetected; }
        public void Stop() { callback = null; }

        public void Raise()
        {
            Action c = callback;
            if (c == null) return;
            callback = null;
            c();
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    public sealed class SpeedHackDetector
    {
        static readonly Detection detection = new Detection();
        /// <summary>
        /// This instance always exists as a plain object. The toolkit's detector is a MonoBehaviour
        /// that is null until it is added to the scene.
        /// </summary>
        public static SpeedHackDetector instance { get; } = new SpeedHackDetector();
        public static bool IsRunning { get { return detection.IsRunning; } }

        public static void StartDetection(Action onDetected) { detection.Start(onDetected); }
        public void OnCheatDetection() { detection.Raise(); }
    }

    public static class WallHackDetector
    {
        static readonly Detection detection = new Detection();
        public static bool IsRunning { get { return detection.IsRunning; } }

        public static void StartDetection(Action onDetected) { detection.Start(onDetected); }
        public static void RaiseDetection() { detection.Raise(); }
    }
}
