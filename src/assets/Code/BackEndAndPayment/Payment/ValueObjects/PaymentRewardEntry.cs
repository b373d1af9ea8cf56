/*
 * JSON entry that pairs a payment reward id with an integer amount factor, read from snake_case
 * keys.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentRewardEntry
    {
        [JsonProperty("payment_reward_id")]
        public MongoId PaymentRewardId { get; set; }

        [JsonProperty("amount_factor")]
        public int AmountFactor { get; set; }
    }
}
