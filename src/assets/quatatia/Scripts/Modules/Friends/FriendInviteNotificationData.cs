/*
 * Backend notification data that also carries an invite id.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendInviteNotificationData : BackendNotificationData
    {
        public MongoId InviteId { get; set; }
    }
}
