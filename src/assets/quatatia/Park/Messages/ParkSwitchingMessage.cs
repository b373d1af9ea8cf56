/*
 * Carries only the sender; it is published once any friend instance is disposed, just before the
 * switch delegate runs.
 */
using GalsaNia.Core.Messages;

namespace Assets.Quatatia.Park.Messages
{
	class ParkSwitchingMessage :  MessageBase
	{
		public ParkSwitchingMessage(object sender) : base(sender) { }
	}
}
