/*
 * Marks one booster item as revealed and, when a key is used, takes one key from the warehouse.
 * The server receives the booster id, the item id and whether a key was used.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class RevealItemCommand : AbstractCommand
    {
        public override string CommandName { get { return "revealBoosterItem"; } }

        private VOBooster _booster;
        private VOBoosterItem _item;
        private IBoosterManager _manager;
        private bool _useKey;

        public RevealItemCommand(VOBooster booster, VOBoosterItem item, IBoosterManager manager, bool useKey)
        {
            _booster = booster;
            _item = item;
            _manager = manager;
            _useKey = useKey;
            _batchType = BatchType.Instant;
        }

        protected override void ExecuteCommand()
        {
            // The item is opened whether or not a key is used.
            _item.Opened = true;

            if (_useKey)
            {
                var key = _manager.GetKeyProduct();
                // Looks up the user's key product, lowers its buy count without going below zero
                // (0 stays 0), then removes one key.
                var userProduct = _productManager.GetWarehouse().GetProduct(key.Id);
                // It's possible that keys are sold.
                userProduct.BuyCount = Math.Max(userProduct.BuyCount - 1, 0);
                _productManager.GetWarehouse().RemoveProduct(key.Id);
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
			data.Add("booster_id", _booster.Id);
            data.Add("item_id", _item.Id);
            data.Add("used_key", _useKey);
        }
    }
}
