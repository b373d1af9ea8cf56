/*
 * Empties a waste bin for an employee. The XP value is the per-waste constant times the bin's
 * count; it is passed with a count of one to the work log under the Wastebin work type, and then
 * the bin is set to zero. Unlike CollectWasteBinCommand, no sound, statistic or direct XP grant
 * happens here.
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
    public class EmployeeCollectWasteBinCommand : AbstractEmployeeWorkLogCommand
    {
        private WasteBinModule _wasteBin;

        public EmployeeCollectWasteBinCommand(WasteBinModule wasteBin, IEmployee employee) : base (employee)
        {
            _wasteBin = wasteBin;
        }

        public override string CommandName { get { return "employeeCollectWasteBin"; } }

        protected override void ExecuteCommand()
        {
            int xpGain = (int)Const.Get("xp_per_collected_waste") * _wasteBin.CurrentWaste;

            UpdateWorkLog(EmployeeWorkType.Wastebin, xpGain, 1);

            // Resetting goes through the setter, which hides the bin's full pin; the count was
            // already read for xpGain above.
            _wasteBin.CurrentWaste = 0;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The base adds its own entries first, and instance_id is added after them.
            base.AddTransferData(data);
            data.Add("instance_id", _wasteBin.Id);
        }
    }
}
