/*
 * Bus message carrying only its sender; SettingsManager answers it by turning low-memory mode on.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Settings.Messages
{
    public class MemoryWarningReceivedMessage : MessageBase
    {
        public MemoryWarningReceivedMessage(object sender) : base(sender)
        {
            
        }
    }
}
