/*
 * Holds the JSON reply to evaluating one user achievement, mapped by Newtonsoft through the
 * JsonProperty keys.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
	public class EvaluateUserAchievementResponse
	{

        [JsonProperty("user_achievement_id")]
		public string UserAchievementId { get; set; }

        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }

        /// <summary>
        /// Without a JsonProperty attribute, Newtonsoft matches this by its member name.
        /// </summary>
        public bool Error { get; set; }

        [JsonProperty("progress")]
        public int RealProgress { get; set; }

        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }
	}
}
