/*
 * JSON-mapped purchase data: a list of store types, each with a float value that the purchase
 * manager raises over time and spends in steps of 100.
 */
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class VOPurchaseInfo
    {
        [JsonProperty("purchase_types")]
        public VOPurchaseData[] PurchaseTypes { get; set; }
    }

    public class VOPurchaseData
    {
        [JsonProperty("type")]
        public StoreType Type { get; set; }

        [JsonProperty("value")]
        public float Value { get; set; }
    }
}
