// Stand-in for the ELAN local-notification plug-in (ELANManager): records the scheduled notifications.
using System.Collections.Generic;

public class ELANManager
{
    public class Notification
    {
        public int id;
        public string title;
        public string message;
        public long delay;
    }

    private static int lastId;

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void CancelAllNotifications()
    {
        Scheduled.Clear();
    }

    /// <summary>
    /// Only recorded in Scheduled; the real plug-in posts a device notification after the delay.
    /// </summary>
    public static int SendNotification(string title, string message, long delay)
    {
        lastId++;
        Scheduled.Add(new Notification { id = lastId, title = title, message = message, delay = delay });
        return lastId;
    }

    public static void ResetForTest()
    {
        Scheduled.Clear();
        lastId = 0;
    }
}
