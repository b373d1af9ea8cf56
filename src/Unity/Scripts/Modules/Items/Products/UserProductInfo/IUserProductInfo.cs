using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo
{
    /// <summary>
    /// Interface which defines a user product info.
    /// </summary>
    [JsonConverter(typeof(IUserProductInfoConverter))]
    public interface IUserProductInfo
    {
        /// <summary>
        /// Check if this info matches the given info. Usually checks for an equal type.
        /// </summary>
        /// <param name="other">Other info.</param>
        bool Matches(IUserProductInfo other);

        /// <summary>
        /// Returns the modified sell price.
        /// </summary>
        /// <param name="price">The price.</param>
        uint GetModifiedSellPrice(uint price);
    }
}
