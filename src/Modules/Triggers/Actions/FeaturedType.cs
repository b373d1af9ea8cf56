/*
 * Sets how prominently an action is shown: none, featured or special, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FeaturedType {
        None,
        Featured,
        Special
    }
}
