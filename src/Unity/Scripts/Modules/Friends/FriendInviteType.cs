/*
 * Ways to address a friend invite: by username, id or support id.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public enum FriendInviteType
	{
        username,

        id,

        support_id
    }
}
