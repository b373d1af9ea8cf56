/*
 * Serializable entry for one boosted item: the Mongo id is read from JSON "item_id", and the
 * template resolved from it is never serialized.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [System.Serializable]
    public class VOBoostedItem : IBoostedItem
    {
        [JsonProperty("item_id")]
        public MongoId ItemId { get; set; }

        [JsonIgnore]
        public IProductTemplate ItemTemplate { get; set; }
    }
}
