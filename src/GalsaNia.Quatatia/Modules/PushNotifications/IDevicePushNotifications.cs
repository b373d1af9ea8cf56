using System;

namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    /// <summary>
    /// The device's local notification service: shows a notification at a time, or no longer.
    /// </summary>
    public interface IDevicePushNotifications
    {
        void Schedule(int id, string title, string message, DateTime time, string icon);

        void Cancel(int id);
    }
}
