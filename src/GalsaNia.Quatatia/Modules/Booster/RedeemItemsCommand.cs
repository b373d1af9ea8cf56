/*
 * Redeems a booster by marking it redeemed and adding the product of each opened item to the
 * warehouse. The ids of the new user products are collected in ExecuteCommand and sent with the
 * booster id in AddTransferData. Unopened items add nothing.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class RedeemItemsCommand : AbstractCommand
    {
        public override string CommandName { get { return "redeemBoosterItems"; } }

        private VOBooster _booster;
        private List<MongoId> _userProductIds = new List<MongoId>();

        public RedeemItemsCommand(VOBooster booster)
        {
            _booster = booster;
        }

        protected override void ExecuteCommand()
        {
            _booster.Redeemed = true;

            foreach (var item in _booster.Items)
            {
                // Only revealed items become products; for example, three opened items out of
                // eight add three products.
                if (item.Opened)
                {
                    var userProduct = _productManager.GetWarehouse().AddProduct(item.ProductId);
                    _userProductIds.Add(userProduct.Id);
                }
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
			data.Add("booster_id", _booster.Id);
			data.Add("user_product_ids", _userProductIds);
        }
    }
}
