// Stand-in for the PlayFab backend (PlayFab): in-memory player state the host logs in to and reads; cleared with the engine.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabBackend
    {
        public class CloudCall
        {
            public string FunctionName;
            public object FunctionParameter;
            public string ParameterJson;
        }

        public class PlayerEvent
        {
            public string EventName;
            public Dictionary<string, object> Body;
            public PlayerEvent(string name, Dictionary<string, object> body) { EventName = name; Body = body; }
        }

        static readonly Dictionary<string, Func<object, string>> handlers = new Dictionary<string, Func<object, string>>();
        static readonly Queue<PlayFabError> errors = new Queue<PlayFabError>();

        public static string PlayFabId { get; private set; }
        public static readonly List<CloudCall> CloudCalls = new List<CloudCall>();
        public static readonly List<string> Friends = new List<string>();
        public static readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public static readonly List<PlayerEvent> Events = new List<PlayerEvent>();

        static PlayFabBackend() { EngineHost.Cleared += Reset; }

        public static void LogIn(string playFabId) { PlayFabId = playFabId; }
        public static void LogOut() { PlayFabId = null; }

        // The handler gets the request's FunctionParameter and returns the JSON the script answers (null for no result).
        public static void OnCloudScript(string functionName, Func<object, string> handler) { handlers[functionName] = handler; }

        // The next call answers with this error instead of its result.
        public static void FailNext(PlayFabErrorCode code, string message = null)
        {
            errors.Enqueue(new PlayFabError { Error = code, ErrorMessage = message ?? code.ToString() });
        }

        internal static PlayFabError TakeError() { return errors.Count > 0 ? errors.Dequeue() : null; }

        internal static string RunCloudScript(string functionName, object parameter)
        {
            CloudCalls.Add(new CloudCall { FunctionName = functionName, FunctionParameter = parameter, ParameterJson = JsonSerializer.Serialize(parameter, JsonPlugin.Options) });
            Func<object, string> handler;
            return handlers.TryGetValue(functionName ?? "", out handler) ? handler(parameter) : "{}";
        }

        public static void Reset()
        {
            PlayFabId = null;
            handlers.Clear();
            errors.Clear();
            CloudCalls.Clear();
            Friends.Clear();
            Statistics.Clear();
            VirtualCurrency.Clear();
            Events.Clear();
        }
    }
}
