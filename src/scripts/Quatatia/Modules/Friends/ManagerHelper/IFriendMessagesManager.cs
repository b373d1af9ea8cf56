namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// Interface to send friend messages
    /// </summary>
    public interface IFriendMessagesManager
    {
        /// <summary>
        /// Sends a message to the friend
        /// </summary>
        /// <param name="friend">Friend recipient</param>
        /// <param name="message">Message</param>
        void SendMessage(IFriend friend, string message);

        /// <summary>
        /// Gets all messages from a friend
        /// </summary>
        /// <param name="friend">Friend messages source</param>
        void GetMessages(IFriend friend);

        /// <summary>
        /// Friends the has unread messages.
        /// </summary>
        /// <param name="friend">The friend.</param>
        /// <returns>wether the feature says it has new messages or not</returns>
        bool FriendHasUnreadMessages(IFriend friend);
    }
}
