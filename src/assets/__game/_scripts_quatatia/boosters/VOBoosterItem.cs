/*
 * One slot inside a booster. JSON supplies its id, product id and opened flag, while the product
 * template is attached on the client and never serialized.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class VOBoosterItem: IBoosterItem
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("product_id")]
        public MongoId ProductId { get; set; }


        public bool Opened { get; set; }

        [JsonIgnore]
        public IProductTemplate Product { get; set; }
    }
}
