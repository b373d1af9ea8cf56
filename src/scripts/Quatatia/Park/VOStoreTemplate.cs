/*
 * Defines a store template: its store types, money cap, money increase and buy duration, read from
 * snake_case JSON keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    [Serializable]
    public class VOStoreTemplate
    {
        public VOStoreTemplate()
        {
        }

        [JsonProperty("store_types")]
        public List<StoreType> StoreTypes { get; set; }

        /// <summary>
        /// This is the template value, kept apart from the per-building VOStore.MoneyCap that
        /// bonuses change.
        /// </summary>
        [JsonProperty("money_cap")]
        public int MoneyCap { get; set; }

        [JsonProperty("money_increase")]
        public int MoneyIncrease { get; set; }

        [JsonProperty("buy_duration")]
        public int BuyDuration { get; set; }
    }
}
