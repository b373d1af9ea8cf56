/*
 * Handles prices of a kind: max buy amount, a sufficiency check returning PaymentFailure, payment
 * with an object result, and a popup alert for a given failure.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Payment {
    public interface IPriceValidator {
        int GetMaxPossibleBuyAmount(IBasePrice price);
        PaymentFailure HasSufficientBalance(IBasePrice price, uint amount);
        object Pay(IBasePrice price, uint amount);
        ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure);
    }
}
