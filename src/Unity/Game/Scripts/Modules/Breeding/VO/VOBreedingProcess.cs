/*
 * JSON record of one breeding in progress. It holds the breeding time, the enclosure, the female
 * and male taking part, and how fodder was used.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class VOBreedingProcess
    {
        [JsonProperty("breeding_time")]
        public EpochTime BreedingTime { get; set; }

        [JsonProperty("enclosure_id")]
        public MongoId EnclosureId { get; set; }

        [JsonProperty("female_id")]
        public MongoId FemaleId { get; set; }

        [JsonProperty("male_id")]
        public MongoId MaleId { get; set; }

        /// <summary>
        /// Stored under the breeding_info key, although the property is named Random.
        /// </summary>
        [JsonProperty("breeding_info")]
        public int Random { get; set; }
        
        [JsonProperty("default_fodder_used")]
        public bool DefaultFodderUsed { get; set; }
        
        [JsonProperty("used_premium_fodder_amount")]
        public int UsedPremiumFodderAmount { get; set; }
    }
}
