/*
 * Paid request that unlocks a product in the warehouse by template id and reports the new user
 * product to the server. The base payment request's execution and transfer data run first. The
 * unlock then fills _userProduct, and AddTransferData reads its Id. So transfer data can only be
 * built after ExecuteCommand has run.
 */
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Commands
{
    public class UnlockProductRequest : BasePaymentRequest<UnlockProductRequest>
    {
        private string _productId;
        private IUserProduct _userProduct;

        /// <summary>
        /// Only the template id is stored here. _userProduct stays null until ExecuteCommand
        /// creates it.
        /// </summary>
        public UnlockProductRequest(string productId, IBasePrice price, uint amount = 1) : base(price, amount)
        {
            _productId = productId;
        }

        public override string CommandName
        {
            get
            {
                return "unlockProduct";
            }
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // The warehouse creates the unlocked user product and returns it. It is kept so its Id
            // can be sent to the server.
            _userProduct = _productManager.GetWarehouse().UnlockProduct(_productId);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("product_id", _productId);
            // This dereferences _userProduct. If ExecuteCommand has not run first, this throws a
            // NullReferenceException.
            data.Add("user_product_id", _userProduct.Id);
        }
    }
}
