/*
 * A condition on how often plants have been watered, read from the "plants_watered" statistic.
 * WaterPlantCommand raises that statistic by one per watering, and EmployeeWaterPlantCommand does
 * not raise it itself. The task text fills "amount" with Target, and clicking the entry does
 * nothing.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
	[Serializable]
	[Description("Checks how often plants have been watered.")]
	public class PlantsWateredCondition : StatisticChangedCondition {

		public PlantsWateredCondition() {

		}

		#region implemented abstract members of StatisticChangedCondition
		/// <summary>
		/// This key must equal the one WaterPlantCommand increments, or the condition never sees a
		/// change.
		/// </summary>
		protected override string StatisticField {
			get {
				return "plants_watered";
			}
		}
		#endregion

		#region implemented abstract members of BaseTaskEntryCondition
		public override Sprite GetIcon() {
			return IconUtils.GetIcon("giessen");
		}

		public override Sprite GetAdditionalIcon() {
			return null;
		}

		public override string GetAdditionalIconText() {
			return null;
		}

		public override string GetTaskText() {
			return Loca.Get("task_plants_watered_text", new string[] { "amount", string.Empty + Target });
		}

		public override string GetTooltip() {
			return string.Empty;
		}

		public override void OnClick() { }
		#endregion

	}
}
