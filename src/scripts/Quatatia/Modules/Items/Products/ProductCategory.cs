using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Category enum for products.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductCategory
    {
        /// <summary>
        /// Can be converted.
        /// </summary>
        convertible,

        /// <summary>
        /// Consumable product.
        /// </summary>
        consumable,

        /// <summary>
        /// Contructable product.
        /// </summary>
        construction,

        /// <summary>
        /// For gifts.
        /// </summary>
        avatar,

        /// <summary>
        /// Booster key category.
        /// </summary>
        booster_key,

        /// <summary>
        /// Special category
        /// </summary>
        special
    }
}
