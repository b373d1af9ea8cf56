/*
 * Hover trigger on shop entries. Product items get the product tooltip built from their template,
 * and all other items get the generic shop item tooltip. Afterwards it notifies ancestor objects
 * through OnShopTooltipShown.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop.ToolTip
{
  public class ShopItemToolTipTrigger : BaseToolTipTrigger
  {
    public ShopItemViewModel Item;

    protected override bool MayTrigger()
    {
      // No tooltip is shown for an empty slot. Item itself must be assigned.
      return Item.Item != null;
    }

    protected override void CreateToolTip(Vector2 position)
    {
      if (Item.Item is ProductShopInfo)
      {
        ToolTipManager.Instance.ShowToolTip(new ProductToolTipConfig((Item.Item as ProductShopInfo).ProductTemplate, this), position);
      }
      else
      {
        ToolTipManager.Instance.ShowToolTip(new ShopItemToolTipConfig(Item, this), position);
      }

      // DontRequireReceiver keeps this from logging an error when no parent handles the message.
      gameObject.SendMessageUpwards("OnShopTooltipShown", Item.Item, SendMessageOptions.DontRequireReceiver);
    }
  }
}
