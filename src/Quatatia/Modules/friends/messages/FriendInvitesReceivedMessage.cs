/*
 * Bus message carrying its sender and a count of received friend invites, set once at
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendInvitesReceivedMessage : MessageBase
	{
		public int Count { get; private set; }
		public FriendInvitesReceivedMessage(object sender, int count) : base(sender)
		{
			Count = count;
		}
	}
}
