/*
 * JSON state of one special offer: its id, expiration time, category and new flag, plus Expiring,
 * which has no JSON key.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class VOSpecialOffer
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        [JsonProperty("offer_expiration_time")]
        public EpochTime OfferExpirationTime { get; set; }
        [JsonProperty("offer_type")]
        public PaymentItemCategory OfferType { get; set; }
        [JsonProperty("is_new")]
        public bool IsNew { get; set; }

        public bool Expiring { get; set; }

        /// <summary>
        /// Copies Id, OfferExpirationTime and OfferType; IsNew and Expiring stay false in the
        /// clone.
        /// </summary>
        public VOSpecialOffer Clone()
        {
            var clone = new VOSpecialOffer();
            clone.Id = Id;
            clone.OfferExpirationTime = OfferExpirationTime;
            clone.OfferType = OfferType;

            return clone;
        }
    }
}
