/*
 * A payment request that turns premium currency (diamonds) into default currency. Construction
 * passes the diamond price to the base request with an amount of 1. Running the request credits
 * the player with the diamond amount times the "default_to_premium_factor" game constant. The
 * transfer data carries the diamond count under "diamond_amount" with the command name
 * "exchangeDiamonds".
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Bank.Payment
{
    public class ExchangeDiamondsRequest : BasePaymentRequest<ExchangeDiamondsRequest>
    {
        private IBasePrice _modifiedPrice;
        private IBalanceProvider _balance;
        public ExchangeDiamondsRequest(IBasePrice modifiedPrice)
            : base(modifiedPrice, 1)
        {
            _modifiedPrice = modifiedPrice;
            // The balance provider is fetched once, from the static ServiceLocator, when the
            // request is created.
            _balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // The credited amount is Amount × factor, truncated to int. With a factor of 10, an
            // Amount of 5 gives a change of 50. BankWindow's confirmation text uses the same
            // product.
            IBalanceChange balanceChange = new BalanceChange((int)(_modifiedPrice.Amount * (float)ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("default_to_premium_factor")), 0);
            _balance.UpdateBalance(balanceChange);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // Sends the diamond count truncated to int, matching the value used for the credit.
            data.Add("diamond_amount", (int)_modifiedPrice.Amount);
        }

        public override string CommandName
        {
            get
            {
                return "exchangeDiamonds";
            }
        }
    }
}
