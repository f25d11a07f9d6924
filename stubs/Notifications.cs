// Stand-in for Area730 Android local notifications (the phone's notification tray): scheduling
// and cancelling are kept in a table and printed to the log.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        internal int id;
        internal string title;
        internal string body;
        internal int defaults;
        internal bool alertOnlyOnce;
        internal string smallIcon;
        internal string largeIcon;
        internal long delayMs;
        internal bool repeating;
        internal bool autoCancel;

        internal Notification Copy()
        {
            return (Notification)MemberwiseClone();
        }
    }

    public class NotificationBuilder
    {
        private readonly Notification n = new Notification();

        public NotificationBuilder(int id, string title, string body)
        {
            n.id = id;
            n.title = title;
            n.body = body;
        }

        public NotificationBuilder setDefaults(int defaults)
        {
            n.defaults = defaults;
            return this;
        }

        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce)
        {
            n.alertOnlyOnce = alertOnlyOnce;
            return this;
        }

        public NotificationBuilder setSmallIcon(string icon)
        {
            n.smallIcon = icon;
            return this;
        }

        public NotificationBuilder setLargeIcon(string icon)
        {
            n.largeIcon = icon;
            return this;
        }

        public NotificationBuilder setDelay(long delayMs)
        {
            n.delayMs = delayMs;
            return this;
        }

        public NotificationBuilder setRepeating(bool repeating)
        {
            n.repeating = repeating;
            return this;
        }

        public NotificationBuilder setAutoCancel(bool autoCancel)
        {
            n.autoCancel = autoCancel;
            return this;
        }

        public Notification build()
        {
            return n.Copy();
        }
    }

    public static class AndroidNotifications
    {
        private static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

        public static void scheduleNotification(Notification notification)
        {
            scheduled[notification.id] = notification;
            Debug.Log(string.Format(CultureInfo.InvariantCulture,
                "Notification {0} scheduled: \"{1}\" / \"{2}\" in {3} s (repeating: {4}, icons: {5}, {6})",
                notification.id, notification.title, notification.body, notification.delayMs / 1000.0,
                notification.repeating, notification.smallIcon, notification.largeIcon));
        }

        public static void cancelNotification(int id)
        {
            bool wasScheduled = scheduled.Remove(id);
            Debug.Log("Notification " + id + " cancelled" + (wasScheduled ? "" : " (none scheduled)"));
        }
    }
}
