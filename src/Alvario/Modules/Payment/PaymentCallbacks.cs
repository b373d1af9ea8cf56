/*
 * Delegates for payment events: plain, with the purchased product, or with an error message.
 */
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    public delegate void PaymentCallback();

    public delegate void PaymentPurchaseCallback(Product product);

    public delegate void PaymentErrorCallback(string message);
}
