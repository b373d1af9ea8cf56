/*
 * Tells the server to remove a quantity of one product from the warehouse, under the command name
 * "removeProductsFromWarehouse". On the client it only plays a sound. The product id and amount go
 * out as transfer data.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Products.Commands
{
    public class RemoveProductsCommand : AbstractCommand
    {
        private IUserProduct _products;
        private int _amount;

        public RemoveProductsCommand(IUserProduct products, int amount)
        {
            _products = products;
            _amount = amount;
        }

        public override string CommandName
        {
            get
            {
                return "removeProductsFromWarehouse";
            }
        }

        /// <summary>
        /// This only plays the "trashcan" sound through the service locator. No warehouse count is
        /// changed in this method.
        /// </summary>
        protected override void ExecuteCommand()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("trashcan");
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The server gets the template-level ProductId, not the user product's own Id. The
            // amount is passed through exactly as it was given to the constructor, with no range
            // check.
            data.Add("product_id", _products.ProductId);
            data.Add("amount", _amount);
        }
    }
}
