/*
 * JSON data object for a payment item template: its Mongo id, reward actions from "rewards", a
 * flag read from "first_payment" and an integer premium threshold.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
	public class VOPaymentItemTemplate
	{
		public VOPaymentItemTemplate() { }

		[JsonProperty("_id")]
		public MongoId Id { get; set; }

        [JsonProperty("rewards")]
        public List<IAction> Actions { get; set; }

        [JsonProperty("first_payment")]
        public bool FirstPaymentItem { get; set; }

        [JsonProperty("premium_threshold")]
        public int PremiumThreshold { get; set; }
	}
}
