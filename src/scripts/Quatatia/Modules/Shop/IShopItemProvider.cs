using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Shop
{
    /// <summary>
    /// Item provider interface to acces all available shop items
    /// </summary>
    public interface IShopItemProvider
    {
        /// <summary>
        /// Items this provider supplies; the provider is registered with IShopManager together with
        /// a ShopItemType. Unlike the manager's version, GetConstructionControle here has no
        /// defaults for draggedItem and buyItem. ToggleNew here returns a bool, while the manager's
        /// returns void. Amounts are uint, so a negative count cannot be requested. userItemId
        /// defaults to null for sell commands and sell prices.
        /// </summary>
        IEnumerable<IShopItem> GetShopItems();

        /// <summary>
        /// Gets a buy command.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="modifiedPrice">The modified price.</param>
        BuyItemCommand GetBuyCommand(IShopItem item, uint amount, IPrice modifiedPrice = null);

        /// <summary>
        /// Gets a sell command.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="userItemId">The user item id.</param>
        SellItemCommand GetSellCommand(IShopItem item, uint amount, MongoId userItemId = null);

        /// <summary>
        /// Gets a item sell price.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="userItemId">The user item id.</param>
        IBasePrice GetSellPrice(IShopItem item, MongoId userItemId = null);

        /// <summary>
        /// Gets the buy amount.
        /// </summary>
        /// <param name="item">The item.</param>
        int GetBuyAmount(IShopItem item);

        /// <summary>
        /// Gets the construction input operator.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="draggedItem">The dragged item.</param>
        /// <param name="buyItem">if set to <c>true</c> [buy item].</param>
        /// <returns>
        /// Might be null
        /// </returns>
        EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem, bool buyItem);

        /// <summary>
        /// Toggles the new flag.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        bool ToggleNew(IShopItem item, bool isNew);
    }
}
