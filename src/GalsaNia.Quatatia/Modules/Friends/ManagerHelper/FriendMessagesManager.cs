/*
 * Passes messages between friends through the friends service and the message bus, and tracks
 * which friends have unread messages. Initialize attaches the handlers to the service's
 * sendMessage and getMessages completion events, and DeInitialize detaches them. SendMessage and
 * GetMessages address the friend by InviteId, and the results are published on the bus when the
 * events fire. The unread set is filled from friend news, read by FriendHasUnreadMessages, and
 * trimmed when a friend's messages arrive.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// Sends and fetches the messages between friends through the friends service, and keeps which friends
    /// wrote messages not read yet (from the friend news).
    /// </summary>
    public class FriendMessagesManager : IFriendMessagesManager
    {
        private readonly FriendsService _service;
        private readonly IMessageBus _bus;
        /// <summary>
        /// Holds the id strings from the news; an entry may match a friend's Id or its InviteId.
        /// </summary>
        private readonly HashSet<string> _unread = new HashSet<string>();
        /// <summary>
        /// Only the friend of the latest GetMessages call is kept, so the next response is credited
        /// to that friend.
        /// </summary>
        private IFriend _fetching;

        public FriendMessagesManager(FriendsService service, IMessageBus bus)
        {
            _service = service;
            _bus = bus;
        }

        public void Initialize()
        {
            _service.sendMessage.OnComplete += OnMessageSent;
            _service.getMessages.OnComplete += OnMessagesReceived;
        }

        public void DeInitialize()
        {
            _service.sendMessage.OnComplete -= OnMessageSent;
            _service.getMessages.OnComplete -= OnMessagesReceived;
        }

        /// <summary>The news name the friends with unread messages.</summary>
        public void FriendsNewsReceived(GetFriendNewsResponse news)
        {
            if (news == null || news.FriendsWithMessages == null)
            {
                // Null news leaves the set as it was and publishes nothing.
                return;
            }
            // Each news replaces the set, so friends missing from it count as read.
            _unread.Clear();
            foreach (var id in news.FriendsWithMessages)
            {
                _unread.Add(id.Value);
            }
            _bus.Publish(new UnreadMessagesCountChangedMessage(this, _unread.Count));
        }

        public void SendMessage(IFriend friend, string message)
        {
            _service.SendMessage(friend.InviteId, message);
        }

        public void GetMessages(IFriend friend)
        {
            _fetching = friend;
            _service.GetMessages(friend.InviteId);
        }

        public bool FriendHasUnreadMessages(IFriend friend)
        {
            // A null friend is false, and an entry under either id counts.
            return friend != null && (_unread.Contains(friend.Id) || (friend.InviteId != null && _unread.Contains(friend.InviteId)));
        }

        private void OnMessageSent(FriendMessageResult result)
        {
            _bus.Publish(new FriendMessageCreatedMessage(this, result));
        }

        private void OnMessagesReceived(List<VOMessage> messages)
        {
            // The non-short-circuit | runs both Remove calls, so both the Id and the InviteId
            // entries go; the count is published only if one was removed.
            if (_fetching != null && (_unread.Remove(_fetching.Id) | (_fetching.InviteId != null && _unread.Remove(_fetching.InviteId))))
            {
                _bus.Publish(new UnreadMessagesCountChangedMessage(this, _unread.Count));
            }
            _fetching = null;
            // A null list becomes an empty one, and Cast throws if any VOMessage is not an
            // IFriendMessage.
            _bus.Publish(new FriendMessagesReceivedMessage(this, (messages ?? new List<VOMessage>()).Cast<IFriendMessage>().ToList()));
        }
    }
}
