/*
 * Places a building from the inventory as a command. It records build statistics, then defers to
 * the base command, and it adds the building's employee slot ids to the transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Park.Buildings.Commands {

    public class CreateBuildingCommand : CreateEntityFromInventoryCommand {

        private BuildingDataProvider _building;
        public CreateBuildingCommand(IProductTemplate product, BuildingDataProvider building, IUserProduct userProduct):base(product, building, userProduct) {
            _building = building;
        }

        protected override void ExecuteCommand() {

            // Statistics are counted only when the user product has a positive XpCount. A store
            // adds 1 to "building_store_built" and 1 to "building_built".
            if (_userProduct.XpCount>0)
            {
                _statistics.IncrementStat("building_" + _building.Template.building_type.TypeString.ToLower() + "_built", 1);
                _statistics.IncrementStat("building_built", 1);
            }

            base.ExecuteCommand();
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);

            VOBuilding voBuilding = _building.Data;
            
            // Without slots the key is left out, while an empty slot list still sends an empty id
            // list.
            if (voBuilding.EmployeeSlots != null) {
                var employeeSlotIds = new List<string>();
                foreach (Modules.Employees.VOEmployeeSlot employeeSlot in voBuilding.EmployeeSlots) {
                    employeeSlotIds.Add(employeeSlot.Id);
                }
                data.Add("employee_slot_ids", employeeSlotIds);
            }
        }
    }
}
