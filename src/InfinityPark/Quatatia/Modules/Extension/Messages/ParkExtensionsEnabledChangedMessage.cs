/*
 * Bus message carrying the new on/off value set on the extension manager's Enabled switch.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Extension.Messages
{
    public class ParkExtensionsEnabledChangedMessage : MessageBase
    {
        public ParkExtensionsEnabledChangedMessage(object sender, bool enabled) : base(sender)
        {
            this.Enabled = enabled;
        }

        public bool Enabled { get; private set; }
    }
}
