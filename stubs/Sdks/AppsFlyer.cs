// Stand-in for the AppsFlyer attribution plug-in: records what it is told.
public class AppsFlyer
{
    public static string DevKey;
    public static string CustomerUserId;

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void trackAppLaunch()
    {
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserId = id;
    }

    public static void ResetForTest()
    {
        DevKey = null;
        CustomerUserId = null;
    }
}
