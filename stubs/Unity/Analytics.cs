// Stand-in for the analytics plug-ins: Firebase Analytics, Unity Analytics and AppsFlyer. Written
// for this project from what the game calls; no event leaves the machine: each is printed and
// appended as one JSON line to analytics.log in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine
{
    internal static class AnalyticsLog
    {
        internal static void Write(string service, string name, IDictionary<string, object> parameters)
        {
            var line = new Dictionary<string, object> { { "service", service }, { "event", name } };
            if (parameters != null) line["parameters"] = parameters;
            string json = JsonSerializer.Serialize(line);
            Debug.Log("[" + service + "] " + json);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"), json + "\n");
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            AnalyticsLog.Write("UnityAnalytics", customEventName, eventData);
            // Every call returns Ok in this stub, whereas Unity Analytics can report failures such
            // as NotInitialized or TooManyRequests.
            return AnalyticsResult.Ok;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var values = new Dictionary<string, object>();
            foreach (Parameter p in parameters) values[p.name] = p.value;
            AnalyticsLog.Write("Firebase", name, values);
        }
    }
}

public static class AppsFlyer
{
    public static void init(string devKey)
    {
        // The dev key is ignored here; the real AppsFlyer SDK needs it to start tracking.
        AnalyticsLog.Write("AppsFlyer", "init", null);
    }

    public static void setAppID(string appID)
    {
        AnalyticsLog.Write("AppsFlyer", "setAppID", new Dictionary<string, object> { { "appID", appID } });
    }

    public static void loadConversionData(string callbackObject)
    {
        AnalyticsLog.Write("AppsFlyer", "loadConversionData", new Dictionary<string, object> { { "callbackObject", callbackObject } });
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = new Dictionary<string, object>();
        foreach (var pair in eventValues) values[pair.Key] = pair.Value;
        AnalyticsLog.Write("AppsFlyer", eventName, values);
    }
}
