/*
 * Carries the feeding trough that was just charged, from FeedingTroughModule.Charge to bus
 * subscribers.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding
{
    public class TroughChargedMessage : MessageBase
    {
        public TroughChargedMessage(object sender, FeedingTroughModule trough) : base(sender)
        {
            Trough = trough;
        }

        public FeedingTroughModule Trough { get; private set; }
        
    }
}
