/*
 * Base for purchase commands, sent as "buyItem". The item's own price is charged unless a modified
 * price is given. The request carries the item id, amount and shop type on top of the base payment
 * data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Shop.Commands
{
    public abstract class BuyItemCommand : BasePaymentRequest<BuyItemCommand>
    {
        protected IShopItem _item;

        /// <summary>
        /// A null modifiedPrice falls back to item.Price. The item itself is needed either way,
        /// since AddTransferData reads its id and type.
        /// </summary>
        public BuyItemCommand(IShopItem item, uint amount, IBasePrice modifiedPrice = null) : base(modifiedPrice == null ? item.Price : modifiedPrice, amount)
        {
            _item = item;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
        }
        
        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("id", _item.Id);
            data.Add("amount", _amount);
            data.Add("shop_type", _item.Type);
        }

        public IShopItem GetItem()
        {
            return _item;
        }

        public uint GetBuyAmount()
        {
            return _amount;
        }

        #region implemented abstract members of AbstractCommand

        public override string CommandName
        {
            get
            {
                return "buyItem";
            }
        }

        #endregion
    }
}
