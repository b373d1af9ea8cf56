/*
 * Bus message carrying its sender and a FriendMessageResult. The result is set in the constructor
 * and is read-only from outside afterwards.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendMessageCreatedMessage : MessageBase
	{
		public FriendMessageCreatedMessage(object sender, ManagerHelper.FriendMessageResult result) : base(sender)
		{
			Result = result;
		}

        public ManagerHelper.FriendMessageResult Result
		{
			get;
			private set;
		}
	}
}
