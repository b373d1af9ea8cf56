/*
 * Bus message carrying the ParkObjectDataProvider it was created with, exposed read-only through
 * Entity.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Extension.Messages
{
    public class ParkObjectInShadowUsed : MessageBase
    {
        public ParkObjectInShadowUsed(object sender, ParkObjectDataProvider entity) : base(sender)
        {
            Entity = entity;
        }

        public ParkObjectDataProvider Entity { get; }
    }
}
