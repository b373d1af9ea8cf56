/*
 * Trigger action that lowers a user product's recorded buy count so that at least `amount` more
 * purchases fit under the shop's buy limit for the player's current level. It finds the product in
 * the warehouse and reads the limit from the template's shop extension data. BuyCount only ever
 * goes down, and never below zero. If the user has no such product, nothing happens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    /// <summary>
    /// Makes a product buyable again in the shop
    /// </summary>
    [Serializable]
    public class EnsureProductBuyableAction : VOAction
    {
        [ExcelField("items", "identifier"), TypeConverter(typeof (ExcelFieldConverter))]
        public string product_id { get; set; }

        /// <summary>
        /// Number of further purchases that must still fit under the buy limit once Execute has
        /// run.
        /// </summary>
        public uint amount { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();
            IUserProduct product = productManager.GetWarehouse().GetProduct(product_id, null, false);
            if (product == null)
                return;

            IUserLevelProvider levelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
            int level = levelProvider.Level.Level;
            int productMaxBuyCount = product.ProductTemplate.GetExtensionData<ProductShopInfo>().GetCurrentBuyLimit(level);

            // Example: limit 10, BuyCount 9, amount 3 gives 10 - 9 - 3 = -2, so BuyCount becomes
            // 7, which leaves room for exactly 3 more buys; a value of zero or more means there is
            // already room and nothing changes.
            int checkBuyCount = productMaxBuyCount - product.BuyCount - (int) amount;
            if (checkBuyCount < 0)
            {
                // Math.Max clamps at zero when amount is larger than the whole limit allows, e.g.
                // limit 2, BuyCount 1, amount 5 gives 1 + (-4) = -3, stored as 0.
                product.BuyCount = Math.Max(0, product.BuyCount + checkBuyCount);
            }
        }
    }
}
