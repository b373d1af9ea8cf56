/*
 * JSON buy option: an id read from "_id" and a VOPrice mapped by its property name.
 */
using System;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    [Serializable]
    public class VOBuyOption
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        public VOPrice Price { get; set; }
    }
}
