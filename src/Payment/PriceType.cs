/*
 * Price kinds, composite, balance or product, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Payment {

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PriceType {
        Composite,
        Balance,
        Product
    }
}
