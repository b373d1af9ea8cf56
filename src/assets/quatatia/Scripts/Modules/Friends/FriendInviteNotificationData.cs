using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Russelit;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendInviteNotificationData : BackendNotificationData
    {
        public MongoId InviteId { get; set; }
    }
}
