/*
 * Holds a building's employee slots as a value object, which Json.NET fills from the
 * "employee_slots" property.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park.Buildings.Employees {
    public class VOEmployeesInfo {
        public VOEmployeesInfo() { }

        [JsonProperty("employee_slots")]
        public List<VOEmployeeSlot> EmployeeSlots { get; set; }
    }
}
