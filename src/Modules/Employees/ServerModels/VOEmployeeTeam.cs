/*
 * Holds one hired employee team read from JSON: its id, its contract time, an expired flag, its
 * employees, and its template id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class VOEmployeeTeam : IEmployeeTeam
    {
        [JsonProperty(PropertyName = "_id")]
        public MongoId Id { get; set; }

        [JsonProperty(PropertyName = "contract_time")]
        public EpochTime ContractTime { get; set; }

        [JsonProperty("expired")]
        public bool Expired{ get; set; }

        [JsonProperty("employees")]
        public List<VOEmployee> Employees { get; set; }

        /// <summary>
        /// Maps to employee_team_id. EmployeeTeamViewModel looks up the team's template by this
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "employee_team_id")]
        public MongoId EmployeesTeamId { get; set; }
    }
}
