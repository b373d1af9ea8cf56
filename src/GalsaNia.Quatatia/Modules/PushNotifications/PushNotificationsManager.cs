using System;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Settings;

namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    /// <summary>
    /// Schedules the game's notifications on the device: one per type and id (a new one replaces the old),
    /// none in the past, and none of a kind the player switched off in the settings.
    /// </summary>
    public class PushNotificationsManager : IPushNotificationsManager
    {
        private readonly ISettingsManager _settings;
        private readonly IDevicePushNotifications _device;

        public PushNotificationsManager(ISettingsManager settings) : this(settings, new DevicePushNotifications())
        {
        }

        public PushNotificationsManager(ISettingsManager settings, IDevicePushNotifications device)
        {
            _settings = settings;
            _device = device;
        }

        public void SendNotification(PushNotificationType type, string title, string message, DateTime time, MongoId id = null, string icon = "")
        {
            int key = Key(type, id);
            _device.Cancel(key);
            if (!IsEnabled(type) || time.ToUniversalTime() <= DateTime.UtcNow)
            {
                return;
            }
            _device.Schedule(key, title, message, time, icon);
        }

        public void CancelNotification(PushNotificationType type, MongoId uniqueId = null)
        {
            _device.Cancel(Key(type, uniqueId));
        }

        private bool IsEnabled(PushNotificationType type)
        {
            var settings = _settings == null ? null : _settings.Settings;
            if (settings == null)
            {
                return true;
            }
            switch (type)
            {
                case PushNotificationType.ConstructionFinished:
                    return settings.NotificationBuildingFinishedEnabled;
                case PushNotificationType.BreedingFinished:
                    return settings.NotificationBreedingCompleteEnabled;
                case PushNotificationType.UpgradeFinished:
                    return settings.NotificationUpgradeFinishedEnabled;
                case PushNotificationType.TaskExpired:
                    return settings.NotificationTaskExpiredEnabled;
                default:
                    return true;
            }
        }

        // the same type and id give the same device id, so a notification sent again replaces the first
        private static int Key(PushNotificationType type, MongoId id)
        {
            string value = id == null ? string.Empty : id.Value ?? string.Empty;
            unchecked
            {
                int hash = 17 * 31 + (int)type;
                foreach (char c in value)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }
    }
}
