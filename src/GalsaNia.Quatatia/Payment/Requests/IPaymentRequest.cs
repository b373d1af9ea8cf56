using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Payment.Requests
{
    /// <summary>
    /// A purchase: checks the price against the level and the balance, then pays it as a command (BasePaymentRequest).
    /// </summary>
    public interface IPaymentRequest : ICommand
    {
        IUserLevelProvider UserLevel { get; set; }
        IBalanceProvider Balance { get; set; }
        PaymentResponse Response { get; }

        bool ValidatePrice(bool handleSuccess = false);
    }
}
