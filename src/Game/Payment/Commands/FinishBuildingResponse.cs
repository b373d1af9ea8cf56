/*
 * A payment response that carries its extra payload as untyped JSON in Data.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishBuildingResponse : GalsaNia.Quatatia.Payment.PaymentResponse
    {
        public FinishBuildingResponse() { }
        public JToken Data { get; set; }
    }
}
