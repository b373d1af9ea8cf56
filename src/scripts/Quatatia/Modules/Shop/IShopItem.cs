using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop
{
    /// <summary>
    /// Shop entry read by IShopManager and its providers. Price is an IBasePrice, but SellPrice is
    /// a bare uint; the provider's GetSellPrice returns an IBasePrice and also takes an optional
    /// user item id. BuyLimitStart and BuyLimitIncrease are floats, while BuyLimitMax and
    /// GetCurrentBuyLimit are ints, so the current limit is always a whole number. IsSelected is
    /// the only member with a setter.
    /// </summary>
    public interface IShopItem
    {
        /// <summary>
        /// The id of the Item
        /// </summary>
        MongoId Id { get; }

        /// <summary>
        /// The item price
        /// </summary>
        IBasePrice Price { get; }

        /// <summary>
        /// The price when the item is sold
        /// </summary>
        uint SellPrice { get; }

        /// <summary>
        /// Minimal level a user must reach to get or buy this item
        /// </summary>
        int MinLevel { get; }

        /// <summary>
        /// Required for backend shop types
        /// </summary>
        ShopItemType Type { get; }

        /// <summary>
        /// The item image
        /// </summary>
        Sprite Icon { get; }

        /// <summary>
        /// The item skin name
        /// </summary>
        string Skin { get; }

        /// <summary>
        /// The number of items by the user must have at least before he can really buy it
        /// </summary>
        float BuyLimitStart { get; }

        /// <summary>
        /// The number of items to increase the buy limit when the user hits the current buy limit
        /// </summary>
        float BuyLimitIncrease { get; }

        /// <summary>
        /// The maximum buy limit
        /// </summary>
        int BuyLimitMax { get; }

        /// <summary>
        /// Indicates whether a unlock popup is required of the user to buy this item.
        /// </summary>
        bool UnlockRequired { get; }

        /// <summary>
        /// Get current buy limit, with the given global available count
        /// </summary>
        /// <param name="userLevel">Current user level</param>
        /// <returns>current buy limit</returns>
        int GetCurrentBuyLimit(int userLevel);

        /// <summary>
        /// Gets the item´s categories.
        /// </summary>
        IEnumerable<ShopCategory> Categories { get; }

        /// <summary>
        /// Gets the item´s translation key.
        /// </summary>
        string Translation { get; }

        /// <summary>
        /// Gets the item´s description translation key.
        /// </summary>
        string DescriptionTranslation { get; }

        /// <summary>
        /// Indicates if the item is new.
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// Indicates if the item is selected
        /// </summary>
        bool IsSelected { get; set; }
    }
}
