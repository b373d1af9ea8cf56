using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// Interface to invite and accept friends
    /// </summary>
    public interface IFriendInviteManager
    {
        /// <summary>
        /// Opens the friend invite interface
        /// This should be used instead of a popup to open the UI
        /// </summary>
        void OpenFriendInvite();

        /// <summary>
        /// Creates an invite by support id or any kind of id (not username)
        /// This should be used instead of a popup to open the UI
        /// </summary>
        /// <param name="supportId">Support identifier</param>
        void CreateInvite(string supportId);

        /// <summary>
        /// Creates the invite by identifier (from server messages).
        /// </summary>
        /// <param name="id">The identifier.</param>
        void CreateInviteById(MongoId id);

        /// <summary>
        /// Accepts the invite.
        /// </summary>
        /// <param name="friend">The friend.</param>
        void AcceptInvite(IFriend friend);

        /// <summary>
        /// Deletes the invite.
        /// </summary>
        /// <param name="friend">The friend.</param>
        void DeleteInvite(IFriend friend);

        /// <summary>
        /// Gets the friend suggestions.
        /// </summary>
        void GetFriendSuggestions();
    }
}
