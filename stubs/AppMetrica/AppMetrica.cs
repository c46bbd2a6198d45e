// Stand-in for the AppMetrica Unity plugin: events are written to the log and recorded for the host.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppMetricaSdk
{
    public class ReportedEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters;
    }
}

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();
    public static readonly List<AppMetricaSdk.ReportedEvent> Events = new List<AppMetricaSdk.ReportedEvent>();

    static AppMetrica() { EngineHost.Cleared += Events.Clear; }

    /// <summary>
    /// Nothing reaches the AppMetrica service, as it would through the plugin.
    /// </summary>
    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Events.Add(new AppMetricaSdk.ReportedEvent { Name = message, Parameters = parameters });
        string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("AppMetrica: " + message + " {" + args + "}");
    }
}
