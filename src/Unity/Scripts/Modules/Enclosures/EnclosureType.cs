/*
 * Enclosure terrain kinds, written to JSON by name through StringEnumConverter, so renaming a
 * member changes the stored text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    /// <summary>
    /// Holds the available EnclosureTypes
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnclosureType
    {
        Grass,
        Steppe,
        Forest,
        Mountain,
        Savanna,
        Jungle
    }
}
