/*
 * Tooltip view that hands the user product from its config to the card view, which presents it.
 */
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class UserProductToolTip : BaseToolTipView<UserProductToolTipConfig> {
        public UserProductCardView CardView;

        protected override void OnAwake() {
            base.OnAwake();
        }

        public override void SetData(UserProductToolTipConfig data)
        {
            CardView.UserProduct = data.Product;
        }
    }
}
