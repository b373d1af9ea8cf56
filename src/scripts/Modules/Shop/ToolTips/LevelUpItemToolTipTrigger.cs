/*
 * Tooltip trigger for a level-up shop item. It only fires once the linked view model holds an
 * item. It then shows a product tooltip at the given position when that item is a ProductShopInfo.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.ToolTip
{
	public class LevelUpItemToolTipTrigger : BaseToolTipTrigger
	{
		public LevelUpItemViewModel LevelUpItem;

		protected override bool MayTrigger()
		{
			return LevelUpItem.Item != null;
		}

		protected override void CreateToolTip(Vector2 position)
		{
			// Items of any other type produce no tooltip, even though MayTrigger allowed the
			// trigger.
			if (LevelUpItem.Item is ProductShopInfo)
			{
				ToolTipManager.Instance.ShowToolTip(new ProductToolTipConfig((LevelUpItem.Item as ProductShopInfo).ProductTemplate, this, null), position);
			}
		}
	}
}
