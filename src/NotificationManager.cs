/*
 * Static pass-throughs to ELANManager for cancelling and scheduling notifications;
 * ClearRecivedNotifications and the constructor do nothing.
 */
using UnityEngine;

public class NotificationManager
{
    public NotificationManager()
    {
    }

    public static void ClearRecivedNotifications()
    {
    }

    public static void CancelAllNotifications()
    {
        ELANManager.CancelAllNotifications();
    }

    public static void SendNotification(string title, string message, long delay)
    {
        ELANManager.SendNotification(title, message, delay);        
    }
}
