/*
 * Describes an employee team template from JSON. It adds a price, employee ids and an icon name to
 * the shared park object template fields.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    [System.Serializable]
    public class VOEmployeeTeamTemplate: VOParkObjectTemplate
    {
        /// <summary>
        /// A per-day amount: the hire button multiplies it by the contract's hire days.
        /// </summary>
        [JsonProperty(PropertyName = "price_per_day")]
        public VOPrice Price { get; set; }

        [JsonProperty(PropertyName = "employees")]
        public List<MongoId> Employees { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }
    }
}
