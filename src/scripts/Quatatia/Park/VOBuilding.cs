/*
 * Describes the saved state of a placed building and its static template, both read through
 * Json.NET. VOBuilding holds per-instance data: upgrades, completion time, ticket office and store
 * info, waste, employee slots and whether the building connects to the entrance.
 * VOBuildingTemplate holds the shared definition: the building type, upgrade templates, store
 * template, construction time, waste cap and employee slot templates.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public class VOBuilding :
        VOParkObject,
        IConstructionData,
        IPathConnectorData
    {
        [JsonIgnore]
        public JObject ExtensionInfoToken = new JObject();

        public VOBuilding()
        {
        }

        /// <summary>
        /// Has no JsonProperty, so it maps to the JSON key building_id. TemplateId returns it.
        /// </summary>
        public string building_id { get; set; }

        public override string TemplateId
        {
            get { return building_id; }
        }

        /// <summary>
        /// StoreModule treats a null list as no running upgrade and any unfinished entry as a
        /// running one.
        /// </summary>
        public List<VOUpgrade> Upgrades { get; set; }

        [JsonProperty("upgrade_stage")]
        public int UpgradeStage { get; set; }

        [JsonProperty("completion_time")]
        public EpochTime CompletionTime { get; set; }

        [JsonProperty("ticket_office_info")]
        public VOTicketOffice TicketOfficeInfo { get; set; }

        /// <summary>
        /// The per-instance store state, which StoreModule reads as StoreData. Its MoneyCap can be
        /// raised by upgrade bonuses.
        /// </summary>
        [JsonProperty("store_info")]
        public VOStore StoreInfo { get; set; }

        [JsonProperty("current_waste")]
        public int CurrentWaste { get; set; }

        [JsonProperty("employee_slots")]
        public List<VOEmployeeSlot> EmployeeSlots { get; set; }

        public VOBuildingTemplate BuildingTemplate { get; set; }

        [JsonProperty("connected_to_entrance")]
        public bool ConnectedToEntrance { get; set; }
    }

    [System.Serializable]
    [JsonObject]
    public class VOBuildingTemplate : VOParkObjectTemplate, IConstructionTemplate
    {
        public VOBuildingTemplate() : base()
        {
        }

        /// <summary>
        /// Compared with BuildingType by the quest conditions and the warehouse lookup.
        /// </summary>
        public BuildingType building_type { get; set; }
        public List<VOUpgradeTemplate> upgrades { get; set; }

        /// <summary>
        /// The shared store definition, exposed by StoreModule as StoreTemplate.
        /// </summary>
        public VOStoreTemplate store_info { get; set; }

        [JsonProperty("construction_time")]
        public int ConstructionTime { get; set; }

        [JsonProperty("waste_cap")]
        public int WasteCap { get; set; }

        [JsonProperty("employee_slots")]
        public List<global::Assets.Quatatia.Modules.Employees.VOEmployeeSlotTemplate> EmployeeSlots { get; set; }
    }
}
