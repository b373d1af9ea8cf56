using GalsaNia.Quatatia.Modules.Mongo;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public interface IPathConnectorData
    {
        MongoId Id { get; }

        bool ConnectedToEntrance { get; set; }
    }
}
