/*
 * Trigger action that unlocks a product in the user's warehouse, marks its shop entry as new, and
 * reports the resulting user product's id to the backend. Execute keeps the unlocked product in a
 * field that AddParams reads later, so AddParams depends on Execute having run first on the same
 * instance.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    /// <summary>
    /// Grants the player access to a new item/product
    /// </summary>
    [Serializable]
    [Description("This action adds a product to the users inventory or, if there is no space, sends a mail with the product as attachment.")]
    public class UnlockProductAction : VOAction
    {
        /// <summary>
        /// Written by Execute and read by AddParams; NonSerialized, so it lives only as long as
        /// this instance.
        /// </summary>
        [NonSerialized]
        private IUserProduct _addedProduct;

        [ExcelField("items", "identifier"), TypeConverter(typeof (ExcelFieldConverter))]
        public string product_id { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            _addedProduct = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().UnlockProduct(product_id);

            var shopManager = ServiceLocator.Instance.GetService<IShopManager>();
            // Passing true flags the product's shop info as new through the shop manager.
            shopManager.ToggleNew(_addedProduct.ProductTemplate.GetExtensionData<ProductShopInfo>(), true);
        }

        protected override void AddParams(Dictionary<string, object> backendParams)
        {
            base.AddParams(backendParams);
            // Base parameters are added first; Dictionary.Add throws if "user_product_id" is
            // already present, and _addedProduct must have been set by Execute.
            backendParams.Add("user_product_id", _addedProduct.Id);
        }
    }
}
