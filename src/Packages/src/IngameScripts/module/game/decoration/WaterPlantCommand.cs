/*
 * The command run when the player waters a plant. It resets the water time to WaterDuration from
 * now, plays the watering sound, and grants the template's WaterXp at the plant's cell world
 * position. It also raises the "plants_watered" statistic by one, which PlantsWateredCondition
 * reads.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Decoration {
	public class WaterPlantCommand : AbstractCommand {
		private DecorationDataProvider _data;

		public WaterPlantCommand(DecorationDataProvider data) {
			_data = data;
		}

		#region implemented abstract members of AbstractCommand
		public override string CommandName { get { return "waterPlant"; } }

		protected override void ExecuteCommand() {
			// The water time is set first, so DecorationWaterModule's NeedsWater is false once the
			// command returns.
			_data.Data.WaterTime = EpochTime.FromDelta(_data.Template.WaterDuration);
			Sounds.PlaySound("watering_can");

			IUserLevelProvider levelManager = ServiceLocator.Instance.GetService<IUserLevelProvider>();
			levelManager.GrantXp(_data.Template.WaterXp, _data.Owner.Spatial.Cell.ToWorldPos(), true);
			_statistics.IncrementStat("plants_watered", 1);
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			// Only the instance id is sent; the base AddTransferData is not called here.
			data.Add("instance_id", _data.Id);
		}
		#endregion
	}

}
