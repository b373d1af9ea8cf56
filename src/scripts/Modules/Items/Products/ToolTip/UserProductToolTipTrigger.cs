/*
 * Tooltip trigger for an owned product. It broadcasts OnProductTooltipShown with that product up
 * the hierarchy, without requiring a receiver, then asks the ToolTipManager to show the user
 * product tooltip at the position.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class UserProductToolTipTrigger : BaseToolTipTrigger {
        public IUserProduct Product
        {
            get; set;
        }

        protected override void CreateToolTip(Vector2 position) {
            gameObject.SendMessageUpwards("OnProductTooltipShown", Product, SendMessageOptions.DontRequireReceiver);
            ToolTipManager.Instance.ShowToolTip(new UserProductToolTipConfig(Product, this), position);
        }
    }
}
