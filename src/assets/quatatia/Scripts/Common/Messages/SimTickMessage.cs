/*
 * Carries a ParkState alongside the sender, fixed at construction.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class SimTickMessage : MessageBase
	{
		public SimTickMessage(object sender, ParkState parkState) : base(sender)
		{
			ParkState = parkState;
		}

		public ParkState ParkState { get; private set; }
	}
}
