// Stands in for the device's local-notification plugin (ELAN): schedules, lists and cancels notifications in memory.
using System;
using System.Collections.Generic;

namespace ParsePushNotificationScripts
{
    public static class ELANManager
    {
        // Fixed ids of the notifications that replace each other; ids the plugin hands out start above them.
        public enum NotificationID
        {
            DailyBonusAvailable = 1,
            MinxAvailable = 2,
            SaleAvailable = 3,
        }

        public class Notification
        {
            public int Id;
            public string Title;
            public string Message;
            public DateTime FireTime;
        }

        private static readonly List<Notification> scheduled = new List<Notification>();
        private static int nextId = 100000;

        /// <summary>Every notification scheduled and not cancelled, in the order sent.</summary>
        public static List<Notification> Scheduled
        {
            get { lock (scheduled) return new List<Notification>(scheduled); }
        }

        /// <summary>
        /// Schedules a notification delaySeconds from now. A non-zero forcedId is used as its id and
        /// replaces a pending one of the same id; otherwise a new id is handed out.
        /// </summary>
        public static int SendNotification(string title, string message, int delaySeconds, int forcedId)
        {
            lock (scheduled)
            {
                int id = forcedId != 0 ? forcedId : nextId++;
                scheduled.RemoveAll(n => n.Id == id);
                scheduled.Add(new Notification { Id = id, Title = title, Message = message, FireTime = DateTime.UtcNow.AddSeconds(delaySeconds) });
                return id;
            }
        }

        public static void CancelLocalNotification(int id)
        {
            lock (scheduled) scheduled.RemoveAll(n => n.Id == id);
        }

        public static void CancelAllFiredNotifs()
        {
            lock (scheduled) scheduled.Clear();
        }
    }
}
