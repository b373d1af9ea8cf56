/*
 * A bus message saying a pin provider is gone; Provider is the sender, or null if the sender does
 * not implement IPinProvider.
 */
namespace GalsaNia.Quatatia.Modules.Pins.Messages
{
    using GalsaNia.Core.Messages;

    public class PinProviderRemovedMessage : MessageBase
    {
        public PinProviderRemovedMessage(object sender) : base(sender)
        {
            this.Provider = sender as IPinProvider;
        }

        public IPinProvider Provider { get; set; }
    }
}
