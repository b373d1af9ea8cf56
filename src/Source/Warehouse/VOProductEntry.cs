/*
 * Plain data entry pairing a product id with an amount. Its product template is resolved through
 * the product manager on first access and cached after that.
 */
using Newtonsoft.Json;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// POD object for storing the product-informations the user needs to receive
    /// </summary>
    [System.Serializable]
    public class VOProductEntry
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        public int Amount { get; set; }

        private IProductTemplate _productTemplate;

        public IProductTemplate ProductTemplate
        {
            get
            {
                // A null lookup is not cached, so the manager is queried again on every access
                // until it returns a template.
                if (_productTemplate == null)
                {
                    _productTemplate = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductId);
                }
                return _productTemplate;
            }
        }
    }
}
