// Stand-in for the Flurry analytics SDK (FlurryAgent): records sessions.
using System.Collections.Generic;

public class FlurryAgent
{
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

    /// <summary>
    /// Events are dropped here; the real agent reports them to Flurry.
    /// </summary>
    public void logEvent(string eventId, Dictionary<string, string> parameters)
    {
    }

    public static void ResetForTest()
    {
        SessionApiKey = null;
        SessionOpen = false;
    }
}
