/*
 * Template for a breeding slot type, read from JSON: the level it needs, whether it starts
 * unlocked, and its unlock price.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    [System.Serializable]
    public class VOBreedingSlotTemplate
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("min_level")]
        public int MinLevel { get; set; }
        
        [JsonProperty("initially_unlocked")]
        public bool InitiallyUnlocked { get; set; }

        [JsonProperty("unlock_price")]
        public IBasePrice UnlockPrice { get; set; }
    }
}
