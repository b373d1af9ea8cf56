/*
 * JSON payload shapes describing products the user newly received (with counts) and products whose
 * amounts changed. Also defines the bus message announcing that products changed.
 * BuyShopProductCommand publishes that message with itself as sender after adding bought items.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductNew
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("id")]
        public string ProductId { get; set; }

        [JsonIgnore]
        public IProductTemplate ProductTemplate
        {
            // JsonIgnore keeps the serializer away from this getter, which throws on every access.
            get { throw new System.InvalidOperationException(); }
        }
    }

    public class ProductChanged
    {
        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("id")]
        public string ProductId { get; set; }
    }

    public class ProductsChanged
    {
        [JsonProperty("products_new")]
        public List<ProductNew> ProductsNew { get; set; }

        [JsonProperty("products_change")]
        public List<ProductChanged> ProductsChange { get; set; }
    }

    public class ProductsChangedMessage : MessageBase
    {
        /// <summary>
        /// Only the sender is passed on, so receivers must re-read warehouse state to learn what
        /// changed.
        /// </summary>
        public ProductsChangedMessage(object sender) : base(sender)
        {
        }
    }
}
