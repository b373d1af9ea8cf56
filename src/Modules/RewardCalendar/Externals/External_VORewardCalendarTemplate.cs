/*
 * JSON-mapped reward list for one month, keyed by month number. It is exposed through the calendar
 * template interface as visualizable actions.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	[Serializable]
	public class VORewardCalendarTemplate : IRewardCalendarTemplate
	{
		[JsonProperty("_id")]
		public int Month { get; set; }
		[JsonProperty("rewards")]
		public VOAction[] Rewards { get; set; }
		[JsonProperty("default_reward")]
		public VOAction DefaultReward { get; set; }

		public override string ToString()
		{
			// A debug label. For example, with an English culture, Month 3 with 25 rewards gives
			// "March (25/25 days)".
			return new DateTime(1970, Month, 1).ToString("MMMM") + " (" + Rewards.Count() + "/25 days)";
		}

		IEnumerable<IVisualizableAction> IRewardCalendarTemplate.Rewards {
			get {
				// Cast is lazy, so an element that is not an IVisualizableAction throws only when
				// it is enumerated.
				return Rewards.Cast<IVisualizableAction>();
			}
		}

		IVisualizableAction IRewardCalendarTemplate.DefaultReward {
			get {
				// This throws InvalidCastException if the stored action does not implement
				// IVisualizableAction.
				return (IVisualizableAction)DefaultReward;
			}
		}

		public string GetMonthName()
		{
			// The key embeds the month number, for example "month_3_name".
			return Loca.Get("month_" + Month + "_name");
		}
	}
}
