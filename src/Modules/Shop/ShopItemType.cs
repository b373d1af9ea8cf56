/*
 * Tells event items apart from product items, written to JSON as member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Shop {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ShopItemType {
         Event,
        Product
    }
}
