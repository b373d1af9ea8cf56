/*
 * Bus message with no payload beyond its sender, published for a friend removal.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendRemovedMessage : MessageBase
	{
		public FriendRemovedMessage(object sender)
			: base(sender)
		{
		}
	}
}
