/*
 * A thin wrapper over Unity Analytics CustomEvent, with or without a parameter dictionary; the
 * AnalyticsResult of each call is discarded.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class UnityAnalyticsController : Singleton<UnityAnalyticsController>
{
    public void AnalyticsPlayerEvent(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }

    public void AnalyticsPlayerEvent(string eventName, Dictionary<string, object> eventData)
    {
        Analytics.CustomEvent(eventName, eventData);
    }
}
