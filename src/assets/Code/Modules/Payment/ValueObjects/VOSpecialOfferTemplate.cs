/*
 * JSON template that describes a special offer: its category, duration, reward actions read from
 * "rewards", base price, and display settings such as order, featured type and an integer original
 * price. For PackageType, Actions, BasePrice and FeatureType the C# names differ from the JSON
 * keys.
 */
using System;
using Newtonsoft.Json;
using Alvario.Modules.Payment;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    [Serializable]
    public class VOSpecialOfferTemplate
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        [JsonProperty("duration")]
        public int Duration { get; set; }
        [JsonProperty("type")]
        public PaymentItemCategory PackageType { get; set; }
        [JsonProperty("rewards")]
        public List<IAction> Actions { get; set; }
        [JsonProperty("price")]
        public VOPrice BasePrice { get; set; }

        [JsonProperty("unique")] public bool Unique { get; set; }

        [JsonProperty("order")] public int Order { get; set; }
        [JsonProperty("featured")] public FeaturedType FeatureType { get; set; }
        [JsonProperty("original_price")] public int OriginalPrice { get; set; }
    }
}
