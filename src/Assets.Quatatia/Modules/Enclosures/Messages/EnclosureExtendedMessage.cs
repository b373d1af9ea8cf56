/*
 * Message published after an enclosure is extended, carrying that enclosure's container module for
 * listeners to inspect.
 */
using GalsaNia.Core.Messages;

namespace Assets.Quatatia.Modules.Enclosures.Messages
{
	public class EnclosureExtendedMessage : MessageBase
	{
		public EnclosureExtendedMessage(object sender, EnclosureContainerModule enclosure) : base(sender)
		{
			Enclosure = enclosure;
		}
		public EnclosureContainerModule Enclosure { get; private set; }
	}
}
