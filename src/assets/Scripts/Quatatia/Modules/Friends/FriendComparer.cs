/*
 * Orders friends by relation state: Accepted first, then FriendInvited, then UserInvited, then all
 * other states.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendComparer : IComparer<IFriend>
	{
		public int Compare(IFriend x, IFriend y)
		{
			if (x.State == y.State)
			{
				return 0;
			}
			if (x.State == FriendState.Accepted)
			{
				return -1;
			}
			if (y.State == FriendState.Accepted)
			{
				return 1;
			}
			if (x.State == FriendState.FriendInvited)
			{
				return -1;
			}
			if (y.State == FriendState.FriendInvited)
			{
				return 1;
			}
			if (x.State == FriendState.UserInvited)
			{
				return -1;
			}
			if (y.State == FriendState.UserInvited)
			{
				return 1;
			}
			// Two states outside those three compare equal, as do friends that share a state.
			return 0;
		}
	}
}
