/*
 * Carries the park from a complete-park response; BaseParkManager publishes it after
 * HandleCompletePark returns.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkReceivedMessage : MessageBase
    {
        public ParkReceivedMessage(object sender, IPark park)
            : base(sender)
        {
            Park = park;
        }

        public IPark Park { get; private set; }
    }
}
