/*
 * Grants premium currency for free. The amount is credited locally as a premium-only BalanceChange
 * and is also added to the transfer data under "amount" for the command named "grantPremium".
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Payment.Commands
{
    public class GrantFreePremiumCommand : AbstractCommand
    {
        public GrantFreePremiumCommand(int amount)
        {
            _amount = amount;
        }

        public override string CommandName
        {
            get { return "grantPremium"; }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("amount", _amount);
        }

        protected override void ExecuteCommand()
        {
            var provider = ServiceLocator.Instance.GetService<IBalanceProvider>();
            // The default currency delta stays 0, so only premium changes.
            provider.UpdateBalance(new BalanceChange(0, _amount));
        }

        private int _amount;
    }
}
