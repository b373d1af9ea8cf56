/*
 * Describes a slot template read from JSON: a minimum level, whether the slot starts unlocked, and
 * the slot id.
 */
using Newtonsoft.Json;
using System;

namespace Assets.Quatatia.Modules.Employees
{
	[Serializable]
    public class VOEmployeeSlotTemplate
    {
        [JsonProperty(PropertyName = "min_level")]
        public int MinLevel { get; set; }

        [JsonProperty(PropertyName = "initially_unlocked")]
        public bool InitiallyUnlocked { get; set; }

        [JsonProperty(PropertyName = "slot_id")]
        public string SlotId { get; set; }
    }
}
