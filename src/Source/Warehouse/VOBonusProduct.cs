using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Amount and Collected have no JsonProperty, so they map by their own names.
    /// </summary>
    public class VOBonusProduct
    {
        /// <summary>
        /// id of product
        /// </summary>
        [JsonProperty("product_id")]
        public MongoId ProductId { get; set;}
        
        /// <summary>
        /// how many products to receive
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Indicates if the bonus product was already collected
        /// </summary>
        public bool Collected { get; set;}
    }
}
