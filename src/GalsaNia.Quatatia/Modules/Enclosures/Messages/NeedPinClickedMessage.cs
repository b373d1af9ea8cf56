/*
 * Message carrying only a NeedType alongside its sender.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs;

namespace GalsaNia.Quatatia.Modules.Enclosures.Messages
{
	public class NeedPinClickedMessage : MessageBase
	{
		public NeedPinClickedMessage(object sender, NeedType needType) : base(sender)
		{
			NeedType = needType;
		}

		public NeedType NeedType { get; private set; }
	}
}
