/*
 * Standard notification data that also carries a friend.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendNotificationData : StandardNotificationData
    {
        public IFriend Friend { get; set; }
    }
}
