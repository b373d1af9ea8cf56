/*
 * Bus message carrying an amount of XP just received, as an int.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;

	public class XpReceivedMessage : MessageBase
	{
		public XpReceivedMessage(object sender, int receivedXp) : base(sender)
		{
			ReceivedXp = receivedXp;
		}

		public int ReceivedXp { get; set; }
	}
}
