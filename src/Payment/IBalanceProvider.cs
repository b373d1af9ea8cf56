/*
 * The central balance service. It reads and updates balances and registers or deregisters
 * IPriceValidator instances per PriceType. It offers the same four price operations as a
 * validator: max buy amount, sufficiency check, payment and insufficient balance alert.
 */
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment {
    public interface IBalanceProvider {
        uint GetBalance(Currency currency);
        void UpdateBalance(IBalanceChange change);
        void RegisterValidator(IPriceValidator validator, PriceType type);
        void DeregisterValidator(IPriceValidator validator, PriceType type);

        int GetMaxPossibleBuyAmount(IBasePrice price);
        PaymentFailure HasSufficientBalance(IBasePrice price, uint amount = 1);
        /// <summary>
        /// Returns object, so callers must know the concrete result type.
        /// </summary>
        object PayPrice(IBasePrice price, uint amount);
        ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure);
    }
}
