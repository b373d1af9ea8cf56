using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Payment.Requests
{
    /// <summary>
    /// Why a price cannot be paid; None when it can.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentFailure
    {
        None = 0,
        NONE = None,
        Success = None,
        NoPriceSelected,
        Level,
        Balance,
        BalancePremium,
        BalanceDust,
        BalanceEvent,
        Soft,
        Premium,
        Connection
    }
}
