namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// Visiting a friend
    /// </summary>
    public interface IFriendVisitManager
    {
        /// <summary>
        /// Visits the friend.
        /// </summary>
        /// <param name="iFriend">The friend model.</param>
        void VisitFriend(IFriend iFriend);

        /// <summary>
        /// Reloads the minigame finished notification.
        /// </summary>
        void ReloadMinigameFinishedNotification();

        /// <summary>
        /// returns The Model the user is current visiting 
        /// </summary>
        /// <returns>the visiting friend if he is visiting one</returns>
        IFriendsUiSubject GetVisitingFriend();
    }
}
