/*
 * Holds one payment package as read from JSON: Newtonsoft attributes map the JSON keys onto the
 * properties, while Type and IngameCurrency have no JsonProperty attribute, and Discount is
 * computed from the bonus and coin amounts.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    public class VOPaymentConfig
    {
        [JsonProperty("package_name")]
        public string PackageId { get; set; }

        [JsonProperty("type")]
        public PaymentItemCategory PackageType { get; set; }

        [JsonProperty("coins")]
        public int Value { get; set; }

        [JsonProperty("bonus")]
        public int BonusValue { get; set; }

        [JsonProperty("tier")]
        public string Tier { get; set; }

        [JsonProperty("isBestPrice")]
        public bool IsBestPrice { get; set; }

        [JsonProperty("duration")]
        public int OfferDuration { get; set; }

        [JsonProperty("icon")]
        public string IconName { get; set; }

        [JsonProperty("rewards")]
        public List<IAction> Actions { get; set; }

        public ProductType Type;
        public int IngameCurrency;

        /// <summary>
        /// Percentage by which BonusValue exceeds Value, rounded to an integer. Example: BonusValue
        /// 600 and Value 500 give (1.2 − 1) × 100 = 20; a BonusValue of 0 gives -100.
        /// </summary>
        public int Discount
        {
            get { return Mathf.RoundToInt(((float) BonusValue/Value-1) * 100f); }
        }
    }
}
