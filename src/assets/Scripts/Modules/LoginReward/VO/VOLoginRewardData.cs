/*
 * JSON shape of the user's pending login rewards, whose "ids" are template ids.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    public class VOLoginRewardData : ILoginRewardData {
        public VOLoginRewardData() {

        }

        /// <summary>
        /// Set to null after a fetch, which marks that nothing is pending.
        /// </summary>
        [JsonProperty("ids")]
        public int[] TemplateIds { get; set; }
    }
}
