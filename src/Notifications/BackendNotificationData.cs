/*
 * Notification data that also carries the backend id of its notification.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class BackendNotificationData : StandardNotificationData
    {
        public MongoId Id { get; set; }
    }
}
