/*
 * Immutable message that opens or closes the feeding UI for an enclosure; IsTrough defaults to
 * false for direct feeding and selects trough refill pricing when true.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    public class ToggleFeedingUIMessage : MessageBase
    {
        public ToggleFeedingUIMessage(object sender, bool visible, EnclosureDataProvider enclosure, bool isTrough = false) : base(sender)
        {
            Visible = visible;
            Enclosure = enclosure;
            IsTrough = isTrough;
        }

        public bool IsTrough { get; private set; }
        public EnclosureDataProvider Enclosure { get; private set; }
        public bool Visible { get; private set; }
    }
}
