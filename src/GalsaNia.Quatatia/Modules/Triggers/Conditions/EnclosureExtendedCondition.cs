/*
 * Task condition that follows the enclosure_extensions_used statistic through its
 * StatisticChangedCondition base, with a fixed icon and task text. Clicking does nothing, and it
 * shows no tooltip, additional icon or additional icon text.
 */
using System;
using System.ComponentModel;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when a specific amount of enclosure extensions have been used.")]
    public class EnclosureExtendedCondition : StatisticChangedCondition
	{
		[NonSerialized] IConstructionPlan _plan;

		/// <summary>
		/// The statistic named here is the one whose changes this condition follows.
		/// </summary>
		protected override string StatisticField
		{
			get 
			{
				return "enclosure_extensions_used";
			}
		}

		public override Sprite GetIcon()
		{
			return GalsaNia.Quatatia.Helper.IconUtils.GetIcon("icon_enlargen_enclosure");
		}

		public override string GetTaskText()
		{
			return Loca.Get("task_extend_enclosures");
		}

		public override string GetTooltip()
		{
			return String.Empty;
		}

		/// <summary>
		/// Left empty, so clicking the task opens no window.
		/// </summary>
		public override void OnClick()
		{
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}
    }
}
