/*
 * JSON-mapped calendar state: login day count, month, and whether a reward is unclaimed.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class VORewardCalendarData : IRewardCalendarData
	{
		[JsonProperty("login_days")]
		public int LoginDays { get; set; }
		public int Month { get; set; }
		[JsonProperty("reward_collectible")]
		public bool RewardCollectible { get; set; }

	}
}
