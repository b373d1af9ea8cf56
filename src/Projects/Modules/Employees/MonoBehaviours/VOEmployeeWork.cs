using GalsaNia.Core.Service;
using GalsaNia.Quatatia.DataModules;
using GalsaNia.Quatatia.Modules.Economy;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Task;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Services;
using GalsaNia.Quatatia.Services.Server;
using GalsaNia.Quatatia.Services.Server.Commands;
using GalsaNia.Quatatia.UnityExtensions;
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
