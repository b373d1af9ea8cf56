/*
 * Decoration template data read from JSON: type, subtype, watering duration and experience,
 * popularity and event info, on top of the shared park object template fields. Type and Popularity
 * carry no JsonProperty and bind by their own names.
 */
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;
using System;

using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Events.DecoEvents;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    [Serializable]
    [JsonObject]
    public class VODecorationTemplate : VOParkObjectTemplate
    {
        public DecorationType Type { get; set; }
        [JsonProperty("subtype")]
        public DecorationSubType SubType { get; set; }
        [JsonProperty("water_duration")]
        public int WaterDuration { get; set; }
        [JsonProperty("water_xp")]
        public int WaterXp { get; set; }
        public int Popularity { get; set; }
        [JsonProperty("event_info")]
        public VOEventDecoInfo EventInfo { get; set; }
    }

}
