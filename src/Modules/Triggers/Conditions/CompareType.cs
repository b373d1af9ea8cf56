/*
 * The direction of a comparison, greater than or less than, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CompareType {
        GreaterThan,
        LessThan
    }
}
