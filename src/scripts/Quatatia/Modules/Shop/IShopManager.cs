using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Shop
{
    /// <summary>
    /// Receives whether the buy went through. onBuyHandled in BuyItem defaults to null, so a caller
    /// that omits it gets no result through this callback.
    /// </summary>
    public delegate void BuyHandledCallback(bool bought);

    /// <summary>
    /// Routes buys, sells, sell prices and construction controls to providers registered per
    /// ShopItemType, and GetItems combines all of them. Amounts are uint in BuyItem and SellItem,
    /// so a negative count cannot be passed, while GetBuyAmount returns int.
    /// GetConstructionControle defaults buyItem to true and draggedItem to null, and it returns
    /// null for items that are not construction items.
    /// </summary>
    public interface IShopManager
    {
        /// <summary>
        /// Registers the shop item provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="type">The type.</param>
        void RegisterShopItemProvider(IShopItemProvider provider, ShopItemType type);

        /// <summary>
        /// Takes the same provider and type pair as RegisterShopItemProvider; pass the values used
        /// at registration to undo it.
        /// </summary>
        void DeregisterShopItemProvider(IShopItemProvider provider, ShopItemType type);

        /// <summary>
        /// Returns the available Items equals to all IShopItemProvider.Items combined
        /// </summary>
        /// <returns>All managed shop items</returns>
        IEnumerable<IShopItem> GetItems();

        /// <summary>
        /// Buys the item using the appropriate IShopItemProvider
        /// </summary>
        /// <param name="item">ShopItem to buy</param>
        /// <param name="amount">Amount that should be bought</param>
        /// <param name="modifiedPrice">The modified price.</param>
        /// <param name="onBuyHandled">On buy handled callback</param>
        /// <param name="showConfirmation">if set to <c>true</c> [show confirmation].</param>
        /// <param name="customText">The custom text.</param>
        void BuyItem(IShopItem item, uint amount, IPrice modifiedPrice = null, BuyHandledCallback onBuyHandled = null, bool showConfirmation = false, string customText = null);

        /// <summary>
        /// Sells the item using the appropriate IShopItemProvider
        /// </summary>
        /// <param name="item">ShopItem to sell</param>
        /// <param name="amount">Amount that should be sold</param>
        /// <param name="userItemId">The user item id.</param>
        void SellItem(IShopItem item, uint amount, MongoId userItemId = null);

        /// <summary>
        /// Returns the amount of one item that can be bought
        /// This is currently determined by remaining space only, if MinLevel is matched
        /// </summary>
        /// <param name="item">Item to retrieve amount</param>
        /// <returns>Allowed buy amount</returns>
        int GetBuyAmount(IShopItem item);

        /// <summary>
        /// Returns the Construction Input Operator for a ConstructionItem
        /// </summary>
        /// <param name="item">Construction item to create input operator for</param>
        /// <param name="draggedItem">The dragged item.</param>
        /// <param name="buyItem">if set to <c>true</c> [buy item].</param>
        /// <returns>The constructionControle or null, if the item is not a construction item</returns>
        EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem = null, bool buyItem = true);

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The identifier.</param>
        IShopItem GetItem(MongoId id);

        /// <summary>
        /// Toggles the new.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        void ToggleNew(IShopItem item, bool isNew);

        /// <summary>
        /// Opens the shop.
        /// </summary>
        /// <param name="windowAction">The shop window action.</param>
        void OpenShop(ShopWindowAction windowAction = null);

        /// <summary>
        /// Gets the sell price of an item
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="userItemId">UserItemId for inventory items</param>
        IBasePrice GetSellPrice(IShopItem item, MongoId userItemId = null);
    }
}
