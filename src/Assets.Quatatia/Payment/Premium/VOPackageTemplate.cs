/*
 * JSON data object for a payment package template. It maps the Mongo "_id", the reward actions
 * stored under "rewards", the target package id, a duration and a whole-number discount
 * percentage.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Alvario.Modules.Payment;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Payment.Premium;

namespace Assets.Quatatia.Payment.Premium
{
    public class VOPaymentPackageTemplate
    {
        public VOPaymentPackageTemplate() { }

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("rewards")]
        public List<IAction> Actions { get; set; }

        [JsonProperty("package_id")]
        public MongoId PackageId { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("discount_percentage")]
        public int DiscountPercentage { get; set; }
    }
}
