// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // No platform user is signed in, so reports fail.
    public static class Social
    {
        // Scores the scripts tried to report, for the host to read.
        public static readonly List<long> ReportedScores = new List<long>();
        static Social() { EngineHost.Cleared += ReportedScores.Clear; }

        public static void ReportScore(long score, string board, Action<bool> callback) { ReportedScores.Add(score); callback?.Invoke(false); }
    }
}
