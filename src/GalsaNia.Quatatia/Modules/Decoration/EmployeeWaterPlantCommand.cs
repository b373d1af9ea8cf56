/*
 * A command for an employee watering a plant. It logs the work as a water task with the template's
 * WaterXp through the base work log, then resets the plant's water time to WaterDuration from now.
 * Unlike WaterPlantCommand, it plays no sound, grants no XP directly and does not touch the
 * "plants_watered" statistic.
 */
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Decoration {
	public class EmployeeWaterPlantCommand : AbstractEmployeeWorkLogCommand {
		private readonly DecorationDataProvider _data;

		public EmployeeWaterPlantCommand(DecorationDataProvider data, IEmployee employee)
			: base(employee) {
			_data = data;
		}

		#region implemented abstract members of AbstractCommand
		public override string CommandName {
			get {
				return "employeeWaterPlant";
			}
		}

		protected override void ExecuteCommand() {
			UpdateWorkLog(EmployeeWorkType.Water, _data.Template.WaterXp);
			_data.Data.WaterTime = EpochTime.FromDelta(_data.Template.WaterDuration);
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			base.AddTransferData(data);
			// The instance id is added after the base entries, so the base keys must not include
			// "instance_id", or Dictionary.Add throws.
			data.Add("instance_id", _data.Id);
		}
		#endregion
	}
}
