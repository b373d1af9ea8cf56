/*
 * JSON record of a breeding slot. Other code treats a null CurrentBreeding as a free slot and
 * waits for CleaningTime to run out before reuse.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class VOBreedingSlot
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("template_id")]
        public string TemplateId { get; set; }

        [JsonProperty("cleaning_time")]
        public EpochTime CleaningTime { get; set; }
        
        [JsonProperty("current_breeding")]
        public VOBreedingProcess CurrentBreeding { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET uses the member name Locked.
        /// </summary>
        public bool Locked { get; set; }
    }
}
