// Stand-in for the Flurry analytics SDK (FlurryAgent): records sessions and logged events.
using System.Collections.Generic;

public class FlurryAgent
{
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
    public static string SessionApiKey;
    public static bool SessionOpen;

    public void onStartSession(string apiKey)
    {
        SessionApiKey = apiKey;
        SessionOpen = true;
    }

    public void onEndSession()
    {
        SessionOpen = false;
    }

    public void logEvent(string eventId)
    {
        logEvent(eventId, null);
    }

    public void logEvent(string eventId, Dictionary<string, string> parameters)
    {
        LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventId, parameters));
    }

    public static void ResetForTest()
    {
        LoggedEvents.Clear();
        SessionApiKey = null;
        SessionOpen = false;
    }
}
