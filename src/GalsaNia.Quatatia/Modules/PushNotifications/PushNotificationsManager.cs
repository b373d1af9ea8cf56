using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    /// <summary>
    /// Schedules the game's notifications to the OS. This platform has no notification centre, so the
    /// scheduled notifications are kept (one per type and id: a later one replaces an earlier one) and logged.
    /// </summary>
    public class PushNotificationsManager : IPushNotificationsManager
    {
        private readonly Dictionary<string, DateTime> _scheduled = new Dictionary<string, DateTime>();

        public void SendNotification(PushNotificationType type, string title, string message, DateTime time, MongoId id = null, string icon = "")
        {
            _scheduled[Key(type, id)] = time;
            Debug.Log("Push notification " + type + " scheduled for " + time.ToString("u") + ": " + title);
        }

        public void CancelNotification(PushNotificationType type, MongoId uniqueId = null)
        {
            _scheduled.Remove(Key(type, uniqueId));
        }

        private static string Key(PushNotificationType type, MongoId id)
        {
            return type + "/" + (id == null ? string.Empty : id.ToString());
        }
    }
}
