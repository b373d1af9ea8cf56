/*
 * Kinds of enclosure object, such as feeding or lair, serialized to JSON by name.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Park {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnclosureObjectType {
        Drinking,
        Feeding,
        Toy,
        Lair,
        Cleaning
    }
}
