/*
 * Friend relation states with explicit numbers 0 to 4, Invite being the zero default.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum FriendState
    {
        Invite          = 0,
        UserInvited     = 1,
        FriendInvited   = 2,
        Accepted        = 3,
        Deleted         = 4,
    }
}
