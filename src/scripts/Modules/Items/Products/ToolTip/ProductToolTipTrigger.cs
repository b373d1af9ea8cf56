/*
 * Opens a product tooltip for either the explicitly set Product or, when that is null, the
 * ProductImage's product. Before showing, it notifies ancestors through SendMessageUpwards without
 * requiring any receiver.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class ProductToolTipTrigger : BaseToolTipTrigger {
        public ProductImage ProductImage;

        public IProductTemplate Product {
            get; set;
        }

        protected override void CreateToolTip(Vector2 position) {
            var template = Product == null ? ProductImage.Product : Product;
            IProductTemplate extendedProduct = null;

            // For a convertible product, the tooltip describes its result template, and the
            // convertible itself travels along as InfoTemplate.
            if(template.HasExtensionData<ConvertibleProductExtension>())
            {
                extendedProduct = template;
                template = template.GetExtensionData<ConvertibleProductExtension>().ResultTemplate;
            }

            gameObject.SendMessageUpwards("OnProductTooltipShown", template, SendMessageOptions.DontRequireReceiver);
            ToolTipManager.Instance.ShowToolTip(new ProductToolTipConfig(template, this, extendedProduct), position);
        }
    }
}
