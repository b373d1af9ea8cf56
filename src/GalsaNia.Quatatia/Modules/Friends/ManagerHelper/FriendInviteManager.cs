/*
 * Sits between the friends service and the message bus. The public methods start service calls,
 * and the handlers that Initialize adds to those calls turn the results into bus messages. On
 * success it publishes an invited or removed message where there is one and has the friends
 * manager reload its friends. A failure or a connection error publishes a text popup, looked up
 * from the failure state. Initialize and DeInitialize must come in pairs: a second Initialize
 * would run each handler twice.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// Invites friends, accepts and deletes invites through the friends service, and tells the interface
    /// of the outcome and of the invites received.
    /// </summary>
    public class FriendInviteManager : IFriendInviteManager
    {
        private readonly FriendsService _service;
        private readonly IMessageBus _bus;
        private readonly IFriendsManager _manager;

        public FriendInviteManager(FriendsService service, IMessageBus bus, IFriendsManager manager)
        {
            _service = service;
            _bus = bus;
            _manager = manager;
        }

        /// <summary>
        /// Subscribes to the completion of all four calls, but to the errors of the three invite
        /// calls only.
        /// </summary>
        public void Initialize()
        {
            _service.createInvite.OnComplete += OnInviteCreated;
            _service.acceptInvite.OnComplete += OnInviteAccepted;
            _service.deleteInvite.OnComplete += OnInviteDeleted;
            _service.getFriendSuggestions.OnComplete += OnSuggestionsReceived;
            _service.createInvite.OnError += OnError;
            _service.acceptInvite.OnError += OnError;
            _service.deleteInvite.OnError += OnError;
        }

        /// <summary>
        /// Removes exactly what Initialize added, so the service stops calling into this manager.
        /// </summary>
        public void DeInitialize()
        {
            _service.createInvite.OnComplete -= OnInviteCreated;
            _service.acceptInvite.OnComplete -= OnInviteAccepted;
            _service.deleteInvite.OnComplete -= OnInviteDeleted;
            _service.getFriendSuggestions.OnComplete -= OnSuggestionsReceived;
            _service.createInvite.OnError -= OnError;
            _service.acceptInvite.OnError -= OnError;
            _service.deleteInvite.OnError -= OnError;
        }

        /// <summary>The news tell how many invites wait for an answer.</summary>
        public void FriendNewsReceived(GetFriendNewsResponse news)
        {
            if (news != null)
            {
                // CurrentInvites is passed on as it is; null news publishes nothing.
                _bus.Publish(new FriendInvitesReceivedMessage(this, news.CurrentInvites));
            }
        }

        public void OpenFriendInvite()
        {
            // The empty button array means the popup gets only its type and its title.
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(FriendInviteNotification), new NotificationButton[0],
                new StandardNotificationData
                {
                    Title = Loca.Get("friend_invite_title")
                })));
        }

        /// <summary>The invite popup's typed text: the friend's user name.</summary>
        public void CreateInvite(string supportId)
        {
            _service.CreateInvite(supportId, FriendInviteType.username);
        }

        public void CreateInviteById(MongoId id)
        {
            // The same service call as CreateInvite; the invite type tells the service that the
            // value is an id, not a user name.
            _service.CreateInvite(id.Value, FriendInviteType.id);
        }

        public void AcceptInvite(IFriend friend)
        {
            // Accepting and deleting both go by the friend's InviteId, not the friend's own id.
            _service.AcceptInvite(friend.InviteId);
        }

        public void DeleteInvite(IFriend friend)
        {
            _service.DeleteInvite(friend.InviteId);
        }

        public void GetFriendSuggestions()
        {
            _service.GetFriendSuggestions();
        }

        private void OnInviteCreated(ValidateInviteResult result)
        {
            // A null result counts as a failure and shows the Unknown state.
            if (result != null && result.Success)
            {
                _bus.Publish(new FriendInvitedMessage(this));
                _manager.RefreshFriends();
            }
            else
            {
                ShowState(result == null ? ValidateInviteState.Unknown : result.State);
            }
        }

        private void OnInviteAccepted(AcceptInviteResult result)
        {
            if (result != null && result.Success)
            {
                _manager.RefreshFriends();
            }
            else
            {
                // A failed accept carries its state in Reason rather than State, but uses the same
                // texts.
                ShowState(result == null ? ValidateInviteState.Unknown : result.Reason);
            }
        }

        private void OnInviteDeleted(bool deleted)
        {
            // A false result is dropped without any message.
            if (deleted)
            {
                _bus.Publish(new FriendRemovedMessage(this));
                _manager.RefreshFriends();
            }
        }

        private void OnSuggestionsReceived(List<VOFriendSuggestion> suggestions)
        {
            // A null list is published as an empty one, so listeners can always enumerate it.
            _bus.Publish(new FriendSuggestionsReceivedMessage(this, suggestions ?? new List<VOFriendSuggestion>()));
        }

        private void OnError(WebError error)
        {
            // The error's details are not used; every error of the three invite calls shows the
            // same connection text.
            ShowState(ValidateInviteState.ConnectionError);
        }

        private void ShowState(ValidateInviteState state)
        {
            // The enum name in lower case becomes part of the key: ConnectionError looks up
            // friend_invite_state_connectionerror.
            var key = "friend_invite_state_" + state.ToString().ToLower();
            _bus.Publish(new ShowTextMessage(this, Loca.Get(key), Loca.Get("friend_invite_title"), string.Empty));
        }
    }
}
