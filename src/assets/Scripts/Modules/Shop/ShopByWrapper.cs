/*
 * Plain holder that pairs a shop item with a construction plan.
 */
using GalsaNia.Quatatia.Modules.Construction;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public class ShopItemWrapper
  {
    public IShopItem Item { get; set; }
    public IConstructionPlan ConstructionPlan { get; set; }
  }
}
