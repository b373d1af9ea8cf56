/*
 * Message type published on the bus when the set of extensions the user can buy changes.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public class AvailableExtensionsChangedMessage : MessageBase
    {

        public AvailableExtensionsChangedMessage(object sender) : base(sender)
        {

        }
    }
}
