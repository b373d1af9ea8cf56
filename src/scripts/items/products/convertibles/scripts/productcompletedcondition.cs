/*
 * Trigger condition met when products of ProductId's template are created by conversion. It
 * watches the same converted statistic key that ConvertProductCommand and
 * CompleteConvertibleRequest increment for a result id. The product manager and template are
 * resolved on first use and cached. They then feed the statistic key, the task text and the icon.
 * Clicking the condition opens the ProductPartsWindow as an overlay. Tooltip and additional icon
 * data are empty.
 */
using UnityEngine;
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;
using GalsaNia.WonderlandEditor;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// Is triggered when the user has gathered a certain amount of parts to complete a product.
    /// </summary>
    [Serializable]
    [Description("Is fulfilled when the user has gathered all parts and converted them into the corresponding product.")]
    public class ProductCompletedCondition : StatisticChangedCondition
    {
        [JsonProperty("product_id"), ExcelField("items", "product_id [dont_import]", false), TypeConverter(typeof(ExcelFieldConverter))]
        public string ProductId { get; set; }

        private IProductManager _productManager;
        private IProductManager ProductManager
        {
            get
            {
                // Resolved through the service locator on first access and kept, since the class
                // has no constructor taking services.
                return _productManager ?? (_productManager = Core.Service.ServiceLocator.Instance.GetService<IProductManager>());
            }
        }

        private IProductTemplate _template;

        private IProductTemplate GetProductTemplate()
        {
            // A null result is not cached, so the lookup repeats on every call until a template is
            // found.
            return _template ?? (_template = ProductManager.GetTemplate(ProductId));
        }

        protected override string StatisticField
        {
            // The key comes from the template's Id rather than ProductId directly, so it matches
            // the keys built from result template ids during conversion.
            get { return StatisticTypes.getProductConvertedField((string)GetProductTemplate().Id); }
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_complete_product_text", new string[] { "identifier", GetProductTemplate().Translation });
        }

        public override Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(GetProductTemplate());
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // Opens the product parts window in overlay mode.
            _bus.Publish(new Navigate(this, typeof(ProductPartsWindow), NavigateAction.Show, WindowMode.ShowOverlay, null, true, true));
        }
    }
}
