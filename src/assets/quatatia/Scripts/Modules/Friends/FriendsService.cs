/*
 * A client for the remote "friends" service. Each field is a typed JSON call bound to one remote
 * method name. Each public method creates a message, fills in its arguments through the matching
 * call and queues it, and returns nothing. Results arrive through each call's OnComplete and
 * OnError events, which is how FriendsManager uses getFriends.
 */
using System.Collections.Generic;

using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendsService : BaseService
    {
        public readonly UpJsonCall<GetFriendsResult> getFriends;
        public readonly UpJsonCall<List<VOFriendSuggestion>> getFriendSuggestions;

        public readonly UpJsonCall<ValidateInviteResult> createInvite;
        public readonly UpJsonCall<AcceptInviteResult> acceptInvite;
        public readonly UpJsonCall<bool> deleteInvite;
        public readonly UpJsonCall<FriendMessageResult> sendMessage;
        public readonly UpJsonCall<List<VOMessage>> getMessages;

        public FriendsService(IRemoteServices remoting)
            : base(remoting, "friends")
        {
            getFriends = new UpJsonCall<GetFriendsResult>(this, "getFriends");
            getFriendSuggestions = new UpJsonCall<List<VOFriendSuggestion>>(this, "getFriendSuggestions");
            createInvite = new UpJsonCall<ValidateInviteResult>(this, "createInvite");
            acceptInvite = new UpJsonCall<AcceptInviteResult>(this, "acceptInvite");
            // The field is named deleteInvite, but it is bound to the remote method
            // "removeInvite".
            deleteInvite = new UpJsonCall<bool>(this, "removeInvite");
            sendMessage = new UpJsonCall<FriendMessageResult>(this, "sendMessage");
            getMessages = new UpJsonCall<List<VOMessage>>(this, "getMessages");
        }

        public void GetFriends(int count, int offset)
        {
            var m = RemoteServices.CreateMessage();
            // Arguments go into the message by position, count first and offset second.
            getFriends.PrepareMessage(m, count, offset);
            RemoteServices.QueueMessage(getFriends, m);
        }

        public void GetFriendSuggestions()
        {
            var m = RemoteServices.CreateMessage();
            getFriendSuggestions.PrepareMessage(m);
            RemoteServices.QueueMessage(getFriendSuggestions, m);
        }

        public void CreateInvite(string name, FriendInviteType inviteType)
        {
            var m = RemoteServices.CreateMessage();
            createInvite.PrepareMessage(m, name, inviteType);
            RemoteServices.QueueMessage(createInvite, m);
        }

        public void AcceptInvite(string inviteId)
        {
            var m = RemoteServices.CreateMessage();
            acceptInvite.PrepareMessage(m, inviteId);
            RemoteServices.QueueMessage(acceptInvite, m);
        }

        public void DeleteInvite(string inviteId)
        {
            var m = RemoteServices.CreateMessage();
            deleteInvite.PrepareMessage(m, inviteId);
            RemoteServices.QueueMessage(deleteInvite, m);
        }

        /// <summary>
        /// Messages are sent to, and fetched by, an invite id.
        /// </summary>
        public void SendMessage(string inviteId, string content)
        {
            var m = RemoteServices.CreateMessage();
            sendMessage.PrepareMessage(m, inviteId, content);
            RemoteServices.QueueMessage(sendMessage, m);
        }

        public void GetMessages(string inviteId)
        {
            var m = RemoteServices.CreateMessage();
            getMessages.PrepareMessage(m, inviteId);
            RemoteServices.QueueMessage(getMessages, m);
        }
    }
}
