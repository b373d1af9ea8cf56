/*
 * Looks up buy options by string id and executes payment requests, returning a bool.
 */
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment {
    public interface IPaymentManager {
        bool HasBuyOption(string identifier);
        IPrice GetBuyOption(string identifier);
        bool ExecuteRequest(IPaymentRequest request);

    }
}
