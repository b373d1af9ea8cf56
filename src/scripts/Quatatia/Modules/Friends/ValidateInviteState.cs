/*
 * Invite validation results, numbered 0 to 13 by position; Accepted is 4 here but 3 in
 * FriendState, so casts between the two enums mismatch.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum ValidateInviteState
    {
        New,
        Email,
        Unknown,
        User,
        Accepted,
        Deleted,
        Amount,
        Occupied,
        Blocked,
        ConnectionError,
        Invite,
        UserInvited,
        FriendInvited,
        Friendfeature
    }
}
