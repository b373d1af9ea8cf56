using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment
{
    public class VOUserPayment
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        /// <summary>
        /// No JsonProperty, so it binds to "Amount" by default name matching.
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// determines if the user payed with his own money or only used balance
        /// to retrieve special rewards for payment
        /// </summary>
        [JsonProperty("has_payed_premium")]
        public bool Payed { get; set; }

        [JsonProperty("granted_rewards")]
        public List<VOAction> Rewards { get; set; }

        /// <summary>
        /// Kept as the raw string from "package", not a MongoId like Id.
        /// </summary>
        [JsonProperty("package")]
        public string PackageId { get; set; }
    }
}
