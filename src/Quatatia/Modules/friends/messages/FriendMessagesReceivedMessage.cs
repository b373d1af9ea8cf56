/*
 * Bus message carrying its sender and a sequence of friend messages. The sequence is stored as
 * given, without copying or enumerating it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendMessagesReceivedMessage : MessageBase
	{
		public FriendMessagesReceivedMessage(object sender, IEnumerable<IFriendMessage> messages) : base(sender)
		{
			Messages = messages;
		}

		public IEnumerable<IFriendMessage> Messages
		{
			get;
			private set;
		}
	}
}
