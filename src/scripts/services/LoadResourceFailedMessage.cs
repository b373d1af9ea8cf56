/*
 * Message carrying the ResourceDefinition that failed to load. The definition is set in the
 * constructor and cannot be changed from outside.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Scripts.Services
{
    public class LoadResourceFailedMessage : MessageBase
    {
        public LoadResourceFailedMessage(object sender, ResourceDefinition def)
            : base(sender)
        {
            ResourceDef = def;
        }

        public ResourceDefinition ResourceDef { get; private set; }
    }
}
