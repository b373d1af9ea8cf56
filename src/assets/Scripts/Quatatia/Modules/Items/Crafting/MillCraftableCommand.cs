/*
 * Command that mills an amount of one craftable: it removes those units from the warehouse and
 * credits their Dust gain to the balance, then sends the product id and amount.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Crafting
{
    public class MillCraftableCommand : AbstractCommand
    {
        CraftableInfo _craftable;
        int _amount;

        public MillCraftableCommand(CraftableInfo craftable, int amount)
        {
            _craftable = craftable;
            _amount = amount;
        }

        public override string CommandName
        {
            get { return "millCraftable"; }
        }

        protected override void ExecuteCommand()
        {
            _productManager.GetWarehouse().RemoveProduct((string) _craftable.ProductTemplate.Id, _amount);
            BalanceChange adding = new BalanceChange();
            // Gain is DustGain times the amount, e.g. DustGain 5 and 3 units add 15 Dust.
            adding.UpdateBalanceChange(Currency.Dust, (int) _craftable.DustGain*_amount);
            ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(adding);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("product_id", _craftable.ProductTemplate.Id);
            data.Add("amount", _amount);
        }
    }
}
