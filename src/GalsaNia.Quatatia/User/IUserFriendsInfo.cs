using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;

namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// The friend part of the user's data (GetUserResponse).
    /// </summary>
    public interface IUserFriendsInfo
    {
        int MaxFriendSlots { get; set; }
        List<VOFriendGiftSelection> PendingFriendGifts { get; set; }
    }
}
