/*
 * Holds one employee slot as received in JSON: its id, the id of the team placed in it, whether it
 * is unlocked, and its template id.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class VOEmployeeSlot
    {
        [JsonProperty(PropertyName = "_id")]
        public MongoId Id { get; set; }

        [JsonProperty(PropertyName = "employee_team_id")]
        public MongoId EmployeeTeamId { get; set; }

        [JsonProperty("unlocked")]
        public bool Unlocked { get; set; }

        [JsonProperty("template_id")]
        public string TemplateId { get; set; }
    }
}
