/*
 * JSON shape of one login reward template: its id, its number of days not played and its reward
 * actions.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    [System.Serializable]
    public class VOLoginRewardTemplate : ILoginRewardTemplate {

        public VOLoginRewardTemplate() {

        }

        [JsonProperty("_id")]
        public int Id { get; set; }

        /// <summary>
        /// Used for popup ordering and as the push notification delay and id.
        /// </summary>
        [JsonProperty("days_not_played")]
        public int DaysNotPlayed { get; set; }

        [JsonProperty("rewards")]
        public VOAction[] Rewards { get; set; }
    }
}
