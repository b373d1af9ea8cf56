using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.Commands;

namespace GalsaNia.Quatatia.Modules.Items.Products.Shop {
/// <summary>
/// Removes the sold amount locally and sends the sold entry's id to the backend as
/// "user_product_id".
/// </summary>
public class SellShopProductCommand : SellItemCommand {
    private ProductShopInfo _product;
    private MongoId _userProductId;

    public SellShopProductCommand(ProductShopInfo product, uint amount, MongoId userProductId) : base(product, amount, userProductId ) {
        _product = product;
        _userProductId = userProductId;
    }

    protected override void ExecuteCommand() {
        base.ExecuteCommand();

        // since its not serialized its null after comming from the backend, to get the correct user item we have to do it by its id
        IUserProduct userProduct = _userProductId == null ? _productManager.GetWarehouse().GetProduct(_product.Id, null, false) : _productManager.GetWarehouse().GetProductById(_userProductId);
        _userProductId = userProduct.Id; // copy the id so that the next user products gets removed
        // BuyCount lives on the template-level entry, which may differ from the sold entry. It is
        // clamped at 0: a BuyCount of 2 after selling 5 becomes 0.
        IUserProduct warehouseProduct = _productManager.GetWarehouse().GetProduct(_product.Id, null, false);
        warehouseProduct.BuyCount = System.Math.Max(warehouseProduct.BuyCount-(int)_amount, 0);

        _productManager.GetWarehouse().RemoveProductById(_userProductId, (int)_amount, false);
    }

    protected override void AddTransferData(Dictionary<string, object> data) {
        base.AddTransferData(data);
        // Null unless it was given to the constructor or resolved by ExecuteCommand.
        data.Add("user_product_id", _userProductId);
    }
}
}
