/*
 * Payload-free bus message that the breeding requests publish after changing a slot.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class BreedingSlotsChangedMessage : MessageBase
	{
		public BreedingSlotsChangedMessage (object sender) : base (sender)
		{

		}
	}
}
