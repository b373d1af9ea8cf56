/*
 * Identifies a path connector by id and carries a settable entrance-connection flag.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public interface IPathConnectorData
    {
        MongoId Id { get; }

        bool ConnectedToEntrance { get; set; }
    }
}
