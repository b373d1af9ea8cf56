/*
 * Response listing every prototype template of the game, one list per object kind. Json.NET
 * matches properties without a JsonProperty name while ignoring case, so "animals" fills Animals.
 * The two underscore names cannot match that way, so they are mapped explicitly. A kind absent
 * from the JSON leaves its list null.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Grounds;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    [System.Serializable, JsonObject]
    public class GetGamePrototypesResponse
    {
        public GetGamePrototypesResponse()
        {

        }

        public List<VOAnimalTemplate> Animals { get; set; }
        public List<VOBuildingTemplate> Buildings { get; set; }
        public List<VOEnclosureTemplate> Enclosures { get; set; }
        public List<VODecorationTemplate> Decorations { get; set; }
        [JsonProperty("enclosure_objects")]
        public List<VOEnclosureObjectTemplate> EnclosureObjects { get; set; }
        [JsonProperty("enclosure_decos")]
        public List<VOEnclosureDecoTemplate> EnclosureDecos { get; set; }
        public List<VOGroundTemplate> Grounds { get; set; }
        public List<VOEmployeeTemplate> Employees { get; set; }
    }
}
