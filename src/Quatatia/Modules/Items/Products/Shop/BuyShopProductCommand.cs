/*
 * A purchase command for a shop product. After the base purchase runs, it adds the bought amount
 * to the warehouse, raises the product's BuyCount and publishes ProductsChangedMessage. The
 * transfer data then carries the id of the resulting user product.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Shop
{
    public class BuyShopProductCommand : BuyItemCommand
    {
        private IUserProduct _userProduct;

        public BuyShopProductCommand(IShopItem item, uint amount, IPrice modifiedPrice = null) : base(item, amount,
                                                                                                      modifiedPrice)
        {
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // _item must be a ProductShopInfo; any other item makes this cast throw.
            var shopInfo = (ProductShopInfo)_item;
            AddItemsToInventory(shopInfo);
        }

        private void AddItemsToInventory(ProductShopInfo info)
        {
            var rectTransform = EffectManager.Instance.OverlayParent.transform as RectTransform;
            Vector3 overlayPosition = rectTransform.position;
            _userProduct = _productManager.GetWarehouse().AddProduct(info.ProductTemplate.Id, _amount, true);
            // BuyCount supplies the "bought/limit" counter that ProductCardView shows against the
            // buy limit.
            _userProduct.BuyCount += (int)_amount;
            _messageBus.Publish(new ProductsChangedMessage(this));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // _userProduct is set only in AddItemsToInventory, so this relies on ExecuteCommand
            // having run first.
            data.Add("user_product_id", _userProduct.Id);
        }
    }
}
