/*
 * Holds a reward id and how many of it were bought; EventRewardBoughtCondition reads BuyAmount as
 * its progress.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class VOEventReward
    {
        // Constructor:
        public VOEventReward()
        {
        }

        // Public Methods:
        [JsonProperty("reward_id")]
        public string RewardId { get; set; }

        [JsonProperty("buy_amount")]
        public uint BuyAmount { get; set; }
    }
}
