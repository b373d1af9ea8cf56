/*
 * Carries only the sender; InstanceManager publishes it as a switch begins, before the half-second
 * pause.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class ParkSwitchStartedMessage : MessageBase
	{
		public ParkSwitchStartedMessage(object sender) : base(sender) { }
	}
}
