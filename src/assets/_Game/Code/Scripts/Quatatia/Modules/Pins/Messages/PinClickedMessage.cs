/*
 * A bus message carrying the clicked pin's type as a free-form string that can also be set after
 * construction.
 */
namespace GalsaNia.Quatatia.Modules.Pins.Messages
{
    using GalsaNia.Core.Messages;

    public class PinClickedMessage : MessageBase
    {
        public PinClickedMessage(object sender, string pinType) : base(sender)
        {
            this.PinType = pinType;
        }

        public string PinType { get; set; }
    }
}
