/*
 * Carries one VOPark value object, fixed at construction.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class ParkMessage : MessageBase
	{
		public ParkMessage(object sender, VOPark park)
			: base(sender)
		{
			Park = park;
		}

		public VOPark Park { get; private set; }
	}
}
