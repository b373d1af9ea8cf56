/*
 * Holds a store building's saved money as a float together with its money cap.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park.Buildings.Stores
{
    public class VOStore
    {
        public VOStore()
        {
        }

        /// <summary>
        /// This property has no JsonProperty, so Json.NET uses the name Money.
        /// </summary>
        public float Money { get; set; }

        [JsonProperty("money_cap")]
        public int MoneyCap { get; set; }
    }
}
