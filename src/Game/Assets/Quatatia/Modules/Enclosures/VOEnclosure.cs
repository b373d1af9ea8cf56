/*
 * Stored state of one placed enclosure: its template id, space and extension count, occupied
 * cells, completion time, the food, care and play need times, and whether a path connects it to
 * the entrance.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class VOEnclosure : VOParkObject, IConstructionData, IPathConnectorData
    {
        public MongoId enclosure_id { get; set; }
        /// <summary>
        /// TemplateId returns enclosure_id, so the template is identified through the Mongo id.
        /// </summary>
        public override string TemplateId => enclosure_id;
        public int Space { get; set;}
        public int Extensions { get; set; }
        /// <summary>
        /// Raw cell data of the placed enclosure, kept as bytes.
        /// </summary>
        public Byte[] Cells { get; set; }
        [JsonProperty("completion_time")]
        public EpochTime CompletionTime { get; set; }
        [JsonProperty("food_time")]
        public EpochTime FoodTime { get; set; }
        [JsonProperty("care_time")]
        public EpochTime CareTime { get; set; }
        [JsonProperty("play_time")]
        public EpochTime PlayTime { get; set; }
        [JsonProperty("connected_to_entrance")]
        public Boolean ConnectedToEntrance { get; set; }
    }
}
