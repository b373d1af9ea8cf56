using GalsaNia.Quatatia.Modules.Mongo;
using System;

namespace GalsaNia.Quatatia.Modules.PushNotifications
{   
    /// <summary>
    /// Service interface to create push notifications
    /// </summary>
    public interface IPushNotificationsManager
    {
        /// <summary>
        /// Sends a notification to the OS
        /// </summary>
        /// <param name="type">The notifications type</param>
        /// <param name="title">The notifications title</param>
        /// <param name="message">The notifications message</param>
        /// <param name="time">The point in time at which the notification should appear</param>
        /// <param name="id">IMPORTANT: Use this parameter only if the notification has been registred using the provider</param>
        /// <param name="icon">An optional icon that will be empty if not set</param>
        void SendNotification(PushNotificationType type, string title, string message, DateTime time, MongoId id = null, string icon = "");

        /// <summary>
        /// Cancels a push notification
        /// </summary>
        /// <param name="type">The push notification type</param>
        /// <param name="uniqueId">IMPORTANT: Use this parameter only if the notification has been registred using the provider</param>
        void CancelNotification(PushNotificationType type, MongoId uniqueId = null);
    }
}
