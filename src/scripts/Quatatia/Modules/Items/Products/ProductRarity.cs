/*
 * Product rarity tiers, written to JSON by name through StringEnumConverter, so the lower-case
 * member names are the stored text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Product rarity Enum
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductRarity
    {
        common,
        rare,
        epic,
        legendary
    }
}
