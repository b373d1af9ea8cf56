using GalsaNia.Quatatia.Modules.Minigames;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// A visit to a friend's park as the friend interface shows it: the friend, the minigame played there
    /// and whether its jobs are done.
    /// </summary>
    public interface IFriendsUiSubject
    {
        IFriend Friend { get; }

        bool JobDone { get; }

        /// <summary>
        /// Unlike JobDone, this has a setter, so holders of a subject can change it.
        /// </summary>
        bool PayedJobsDone { get; set; }

        IMinigame ActiveMinigame { get; }

        /// <summary>Leaves the friend's park for the own one.</summary>
        void GoBack();
    }

    /// <summary>
    /// Told of a visit's end or of its jobs being done.
    /// </summary>
    public delegate void FriendVisitReturn(IFriendsUiSubject subject);
}
