/*
 * The game's currencies, written to JSON as member names, for example Friend_point.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Payment {

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Currency {
        Default,
        Premium,
        Dust,
        Friend_point,
        Event
    }
}
