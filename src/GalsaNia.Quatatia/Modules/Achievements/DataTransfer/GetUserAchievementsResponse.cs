/*
 * Describes the per-achievement entries of a user achievements reply, where the reply itself is a
 * list of these entries, so a JSON array deserializes straight into it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
	public class UserAchievementData
	{
		[JsonProperty("user_achievement")]
		public VOUserAchievement UserAchievement { get; set; }

        [JsonProperty("was_finished")]
        public bool WasFinished { get; set; }

        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }

        public bool Error { get; set; }

        /// <summary>
        /// A float here with no JsonProperty attribute, so its key is matched by member name.
        /// </summary>
        public float Progress { get; set; }

        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }
	}

	public class GetUserAchievementsResponse : List<UserAchievementData>
	{
	}
}
