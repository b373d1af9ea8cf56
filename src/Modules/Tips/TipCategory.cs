/*
 * Groups tips by topic, including None. Values serialize as member names, so JSON must use these
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Tips {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TipCategory {
        Animals,
        Visitors,
        Decoration,
        Booster,
        Employee,
        Enclosure,
        Friends,
        General,
        None
    }
}
