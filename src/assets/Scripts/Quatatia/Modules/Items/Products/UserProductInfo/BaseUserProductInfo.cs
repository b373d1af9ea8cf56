/*
 * Base for extra info attached to user products, serialised with its type name under "type".
 */
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo
{
    public abstract class BaseUserProductInfo : IUserProductInfo
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Subclasses take the base sell price and return the price adjusted by their info.
        /// </summary>
        public abstract uint GetModifiedSellPrice(uint price);

        /// <summary>
        /// Matches only the exact same runtime type; null or any other type, including a subclass,
        /// is a mismatch.
        /// </summary>
        public virtual bool Matches(IUserProductInfo other)
        {
            return other != null && other.GetType() == GetType();
        }
    }
}
