/*
 * Forwards a named event with no parameters to Firebase Analytics.
 */
using Firebase.Analytics;

public class FirebaseController : Singleton<FirebaseController>
{
    public void AnalyticsPlayerEvent(string eventName)
    {
        FirebaseAnalytics.LogEvent(eventName);
    }
}
