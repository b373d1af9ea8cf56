/*
 * Park kinds, main or daily, written to JSON as names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Park
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ParkType
    {
        Main,
        Daily
    }
}
