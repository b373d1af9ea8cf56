/*
 * Removes a single waste piece for an employee. The fixed per-waste XP is passed with a count of
 * one to the work log under the Waste work type. The waste entity is then removed and 100 is
 * reported as removed to the waste manager. WasteActionSpot runs this command when a garbageman's
 * collect animation finishes.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Waste.Commands
{
    public class EmployeeCollectWasteCommand : AbstractEmployeeWorkLogCommand
    {
        private WasteDataProvider _waste;
        private IWasteManager _wasteManager;

        public EmployeeCollectWasteCommand (WasteDataProvider waste, IEmployee employee, IWasteManager wasteManager) : base (employee)
        {
            _waste = waste;
            _wasteManager = wasteManager;
        }

        public override string CommandName { get { return "employeeCollectWaste"; } }

        protected override void ExecuteCommand()
        {
            int xpGain = (int)Const.Get("xp_per_collected_waste");

            UpdateWorkLog(EmployeeWorkType.Waste, xpGain, 1);
            
            // The work log entry is recorded before the entity is removed.
            _waste.Owner.EntityManager.RemoveEntity(_waste.Owner);
            _wasteManager.WasteRemoved(100);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // The waste's record id identifies which piece was removed.
            data.Add("instance_id", _waste.Data.Id);
        }
    }
}
