/*
 * Bus message carrying its sender and an unread message count, set once at construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class UnreadMessagesCountChangedMessage : MessageBase
	{
		public UnreadMessagesCountChangedMessage(object sender, int count) : base(sender)
		{
			Count = count;
		}

        public int Count
        {
            get;
            private set;
        }
	}
}
