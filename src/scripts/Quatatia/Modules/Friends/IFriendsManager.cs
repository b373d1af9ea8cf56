using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Manager class to fetch all kind of friend info.
    /// </summary>
    public interface IFriendsManager
    {
        /// <summary>
        /// The FriendsInfo model.
        /// </summary>
        IUserFriendsInfo FriendsInfo { get; }

        /// <summary>
        /// The InviteManager.
        /// </summary>
        IFriendInviteManager Invites { get; }

        /// <summary>
        /// The VisitManager.
        /// </summary>
        IFriendVisitManager Visits { get; }

        /// <summary>
        /// The MessageManager.
        /// </summary>
        IFriendMessagesManager Messages { get; }

        /// <summary>
        /// The GiftsManager.
        /// </summary>
        IFriendGiftsManager Gifts { get; }

        /// <summary>
        /// Refreshes all friends
        /// </summary>
        void RefreshFriends();

        /// <summary>
        /// Gets the current friend count.
        /// </summary>
        /// <value>
        /// The current friend count.
        /// </value>
        int CurrentFriendCount { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has friend slots left.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has friend slots left; otherwise, <c>false</c>.
        /// </value>
        bool HasFriendSlotsLeft { get; }

        /// <summary>
        /// Returns all friends (accepted and waiting ones).
        /// </summary>
        /// <returns> List of friends</returns>
        IEnumerable<IFriend> Friends { get; }

        /// <summary>
        /// Activate or Deactivate all the friendvisitor for debug purposes AND ONLY FOR DEBUG
        /// </summary>
        /// <param name="count">Number of visitors</param>
        void DebugSpawnVisitor(int count = 1);
    }
}
