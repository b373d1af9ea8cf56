/*
 * Tooltip view that fills its card with the product template's ProductShopInfo and passes the
 * optional InfoTemplate from the config through to the card.
 */
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class ProductToolTip : BaseToolTipView<ProductToolTipConfig> {
        public ProductCardView CardView;

        protected override void OnAwake() {
            base.OnAwake();
        }

        public override void SetData(ProductToolTipConfig data) {
            CardView.SetData(data.Product.GetExtensionData<ProductShopInfo>(), data.InfoTemplate, 0);
        }
    }
}
