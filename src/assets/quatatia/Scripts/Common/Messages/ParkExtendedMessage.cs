/*
 * Carries an IPark together with the MongoId of an extension; both are fixed at construction and
 * exposed read-only.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkExtendedMessage : MessageBase
    {
        public ParkExtendedMessage(object sender, IPark park, MongoId extensionId)
            : base(sender)
        {
            Park = park;
            ExtensionId = extensionId;
        }

        public IPark Park { get; private set; }

        public MongoId ExtensionId { get; private set; }
    }
}
