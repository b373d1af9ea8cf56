/*
 * Condition that reports progress 1 when at least one shop item has been bought less than
 * AlreadyBuiltPercentage percent of its current buy limit at the player's level, and 0 otherwise.
 * Init resolves the product, shop and level services, and it must run before CalcProgress.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// This condition is fulfilled when the player can build/buy any of the special shop items
    /// </summary>
    [Serializable]
    [Description("Can be used to check whether theres one or more items that are below the defined built percentage.")]
    public class ShopItemsAvailableCondition : VOCondition
    {
        private IProductManager _productManager;
        private IShopManager _shopManager;
        private IUserLevelProvider _levelManager;

        [JsonProperty("built_percent"), Description("Any ShopItem that has its built percentage lower than this value will fulfill this condition. Range is 0-100"), DefaultValue(40)]
        public float AlreadyBuiltPercentage { get; set; }

        protected override int CalcProgress()
        {
            foreach (IShopItem shopItem in _shopManager.GetItems())
            {
                // The float cast makes the division fractional. Example: 3 bought out of a limit
                // of 10 gives 30, below the default 40, so progress is 1. A limit of 0 produces
                // infinity or NaN, and neither compares as below the threshold.
                float builtPercentage = (float)_shopManager.GetBuyAmount(shopItem) / shopItem.GetCurrentBuyLimit(_levelManager.Level.Level) * 100f;
                if (builtPercentage < AlreadyBuiltPercentage)
                {
                    // Stops at the first qualifying item; which item qualifies does not change the
                    // result.
                    return 1;
                }
            }
            // Also the result when the shop has no items.
            return 0;
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_shop_items_available_text");
        }

        protected override void Init()
        {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _shopManager = ServiceLocator.Instance.GetService<IShopManager>();
            _levelManager = ServiceLocator.Instance.GetService<IUserLevelProvider>();
        }
    }
}
