/*
 * Tooltip config that carries a shop item view model and its trigger to the tooltip system.
 */
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.ToolTips.Scripts;

namespace GalsaNia.Quatatia.Modules.Shop.ToolTip
{
  public class ShopItemToolTipConfig : IToolTipConfig
  {
    public ShopItemToolTipConfig(ShopItemViewModel item, BaseToolTipTrigger trigger)
    {
      Item = item;
      Trigger = trigger;
    }

    /// <summary>
    /// Name of the prefab instantiated for this tooltip.
    /// </summary>
    public string PrefabName { get { return "ShopItemToolTip"; } }

    public BaseToolTipTrigger Trigger { get; private set; }

    public ShopItemViewModel Item { get; set; }
  }
}
