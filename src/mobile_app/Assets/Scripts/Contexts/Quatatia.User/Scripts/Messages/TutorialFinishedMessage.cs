/*
 * Bus message with no payload, published once the tutorial is marked finished.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;

	public class TutorialFinishedMessage : MessageBase
	{
		public TutorialFinishedMessage(object sender) : base(sender)
		{
		}
	}
}
