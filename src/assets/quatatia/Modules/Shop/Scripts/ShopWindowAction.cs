/*
 * Carries the request a ShopWindow opens with: ShopWindow checks SearchId first, then Categories,
 * then Filter, a delegate that takes all shop items and returns the ones to list in place of
 * category filtering.
 */
using System.Collections.Generic;
using Assets.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopWindowAction : BaseWindowAction, IItemQueryAction
    {
        public delegate IEnumerable<IShopItem> ShopFilter(IEnumerable<IShopItem> items);

        public ShopWindowAction(IEnumerable<ShopCategory> categories = null, ShopFilter filter = null)
        {
            Categories = categories;
            Filter = filter;
        }

        public IEnumerable<ShopCategory> Categories { get; private set; }
        public MongoId SearchId { get; set; }
        public ShopFilter Filter { get; private set; }
    }
}
