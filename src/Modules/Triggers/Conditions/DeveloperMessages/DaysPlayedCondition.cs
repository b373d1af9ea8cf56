/*
 * Task condition driven by the "days_played" statistic. It shows a calendar icon and a localized
 * task text naming the target count. It has no tooltip, no additional icon and no click action.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[System.ComponentModel.Description("Checks how many days in succession the player logged in, according to reward calendar.")]
	public class DaysPlayedCondition : StatisticChangedCondition
	{
		protected override string StatisticField { get { return "days_played"; } }

		public override Sprite GetIcon()
		{
			return IconUtils.GetIcon("calendar");
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
		}

		public override string GetTaskText()
		{
			// Target becomes a string by concatenation with an empty string, filling the "amount"
			// placeholder.
			return Loca.Get("task_days_played_text", "amount", Target + string.Empty);
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}
	}
}
