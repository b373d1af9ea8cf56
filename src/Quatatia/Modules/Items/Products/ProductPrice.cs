/*
 * A price paid in units of a product rather than currency, read from JSON as product id, amount
 * and minimum level. The icon comes from the shared sprite cache in ProductUtils. The tooltip uses
 * the template, which is looked up through the product manager on first access and then kept.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [System.Serializable]
    public class ProductPrice : IBasePrice
    {
        [JsonProperty("product_id")]
        public MongoId ProductId { get; set; }

        [JsonProperty("amount")]
        public uint Amount { get; set; }

        /// <summary>
        /// There is no setter, so this always reports Product whatever the JSON holds.
        /// </summary>
        [JsonProperty("type")]
        public PriceType Type { get { return PriceType.Product; } }

        [JsonProperty("min_level")]
        public uint MinLevel { get; set; }

        public Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite((string) ProductId);
        }

        public IToolTipConfig GetToolTipConfig(PriceToolTipTrigger trigger)
        {
            return new Modules.Items.Products.ToolTip.ProductToolTipConfig(Product, trigger);
        }

        [JsonIgnore]
        public bool UserConfirmationRequired { get { return true; } }

        private IProductTemplate _product;
        public IProductTemplate Product
        {
            // The template is looked up once and cached in _product. If the lookup returns null,
            // nothing is cached and every later access repeats the lookup.
            get { return _product ?? (_product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductId)); }
        }
    }
}
