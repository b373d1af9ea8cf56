using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// The server's verdict on a purchase (PaymentResponse.Result); the reason of a failure is in ErrorReason.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentResultIdent
    {
        Success,
        Failure
    }
}
