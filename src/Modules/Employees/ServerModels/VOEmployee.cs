/*
 * Holds one employee record read from JSON: its id, work log, enclosure id and team id. TemplateId
 * returns employee_id as a string. employee_id has no JsonProperty attribute, so it maps by its
 * own name.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class VOEmployee : IEmployee
    {
        [JsonProperty(PropertyName = "_id")]
        public MongoId Id { get; set; }

        [JsonProperty(PropertyName = "work_log")]
        public List<VOEmployeeWork> WorkLog { get; set; }

        [JsonProperty(PropertyName = "enclosure_id")] 
        public MongoId EnclosureId { get; set; }
        public MongoId employee_id { get; set; }

        public string TemplateId
        {
            get { return employee_id; }
        }

        public MongoId EmployeeTeamId { get; set; }
    }
}
