// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;

namespace UnityEngine
{
    // No platform user is signed in, so reports fail.
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
    }
}
