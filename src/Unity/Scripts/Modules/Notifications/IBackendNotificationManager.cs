using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// Backend Notifications Handler
    /// </summary>
    /// <param name="notification">Notification</param>
    /// <returns>Notification config</returns>
    public delegate NotificationConfig BackendNotificationHandler(VOBackendNotification notification);

    /// <summary>
    /// Backend notification manager
    /// </summary>
    public interface IBackendNotificationManager
    {
        /// <summary>
        /// Adds the notification handler.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="handler">The handler method.</param>
        void AddNotificationHandler(int type, BackendNotificationHandler handler);

        /// <summary>
        /// Refreshes the notifications.
        /// </summary>
        void RefreshNotifications();

        /// <summary>
        /// Sets the notification fetched.
        /// </summary>
        /// <param name="id">The identifier.</param>
        void SetNotificationFetched(MongoId id);

        /// <summary>
        /// Sets the notification fetched.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="param">The parameter.</param>
        void SetNotificationFetched(MongoId id, Dictionary<string, object> param);

        /// <summary>
        /// Sets the notification fetched.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="param">The parameter.</param>
        /// <param name="onFetched">On fetched complete.</param>
        void SetNotificationFetched(MongoId id, Dictionary<string, object> param, NotificationFetchedHandler onFetched);
    }
}
