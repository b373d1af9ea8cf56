/*
 * Message reporting that a need of the given type became active or inactive for an enclosure,
 * carrying that enclosure's container module so listeners know which enclosure it concerns.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class EnclosureNeedChangedMessage : MessageBase
	{
		public EnclosureNeedChangedMessage(object sender, bool needActive, NeedType needType, EnclosureContainerModule enclosure) : base(sender)
		{
			NeedActive = needActive;
			NeedType = needType;
			Enclosure = enclosure;
		}
		public EnclosureContainerModule Enclosure { get; private set; }
		public bool NeedActive { get; private set; }

		public NeedType NeedType { get; private set; }
	}
}
