/*
 * Holds the stored form of one waste piece: its id and the cell it lies in, under the JSON names
 * given on each property.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    public class VOWaste
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("cell_x")]
        public int CellX { get; set; }

        [JsonProperty("cell_y")]
        public int CellY { get; set; }

        [JsonProperty("cell_z")]
        public int CellZ { get; set; }
    }
}
