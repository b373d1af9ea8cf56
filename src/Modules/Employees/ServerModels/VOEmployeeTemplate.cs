/*
 * Describes an employee template from JSON, adding an employee type and an icon name to the shared
 * park object template fields.
 */
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    [System.Serializable]
    public class VOEmployeeTemplate: VOParkObjectTemplate
    {
        [JsonProperty(PropertyName = "employee_type")]
        public EmployeeType EmployeeType { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }
    }
}
