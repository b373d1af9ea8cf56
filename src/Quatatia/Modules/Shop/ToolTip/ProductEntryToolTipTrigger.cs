/*
 * Opens a product tooltip for a product entry view, at the given position, using the entry's
 * template. It only fires while that view holds an entry.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop.ToolTip
{
    public class ProductEntryToolTipTrigger : BaseToolTipTrigger
    {
        public ProductEntryViewModel ProductEntryVM;

        protected override bool MayTrigger()
        {
            return ProductEntryVM.ProductEntry != null;
        }

        protected override void CreateToolTip(Vector2 position)
        {
            // The trigger passes itself to the config alongside the entry's template.
            ToolTipManager.Instance.ShowToolTip(new ProductToolTipConfig(ProductEntryVM.ProductEntry.ProductTemplate, this),
                                                position);
        }
    }
}
