/*
 * Trade offer record deserialized from JSON, with JsonProperty mapping the snake_case keys.
 * BaseTradeManager overwrites Id from the enclosing slot's trade_offer_id.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Helper;

    using Newtonsoft.Json;

    public class VOTradeOffer<TTradable>
    {
        public int Id { get; set; }

        [JsonProperty("expires_delta")]
        public EpochTime ExpirationDeltaTime { get; set; }

        public string State { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("is_personal")]
        public bool IsPersonalOffer { get; set; }

        public string Username { get; set; }

        public TTradable Offer { get; set; }

        public TTradable Request { get; set; }
    }
}
