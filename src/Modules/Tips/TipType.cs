/*
 * Marks whether a tip is text or an image, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Tips {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TipType {
        Text,
        Image
    }
}
