/*
 * Server reply to an offer purchase: the nested payment result and any special offers now
 * available.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class BuySpecialOfferResponse
    {
        public BuySpecialOfferResponse()
        {

        }

        public PaymentResponse payment_response { get; set; }
        public List<VOSpecialOffer> new_offers { get; set; }
    }
}
