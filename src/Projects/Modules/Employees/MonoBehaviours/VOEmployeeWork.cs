/*
 * Holds one work-log entry of an employee read from JSON: the kind of work, an amount, and the XP
 * collected. VOEmployee keeps a list of these entries under work_log.
 */
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Employees
{
    [Serializable]
    public class VOEmployeeWork
    {
        [JsonProperty(PropertyName = "work_type")]
        public EmployeeWorkType WorkType { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public int Amount { get; set; }

        [JsonProperty(PropertyName = "xp_collected")]
        public int XPCollected { get; set; }
    }
}
