/*
 * The persisted state of one placed enclosure object, read and written with Newtonsoft.Json.
 * Attributes map snake_case keys onto the properties. The base park object resolves its template
 * through TemplateId.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class VOEnclosureObject : VOParkObject
    {
        public MongoId enclosure_object_id { get; set; }

        /// <summary>
        /// The Mongo id is exposed as the template id, so template lookups in the base class use
        /// enclosure_object_id.
        /// </summary>
        public override string TemplateId => enclosure_object_id;

        [JsonProperty("enclosure_instance_id")]
        public string EnclosureInstanceId { get; set; }
        /// <summary>
        /// Properties without a JsonProperty attribute use their own names as keys.
        /// </summary>
        public int Charges { get; set; }
        public int Xp { get; set; }
        [JsonProperty("xp_factor")]
        public int XpFactor { get; set; }
        [JsonProperty("charged_animal_id")]
        public string ChargedAnimal { get; set; }
        public List<VOUpgrade> Upgrades { get; set; }
        [JsonProperty("upgrade_stage")]
        public int UpgradeStage { get; set; }
    }
}
