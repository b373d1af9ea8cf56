/*
 * Server reply listing special offers to add; callers check the list for null before using it.
 */
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class SpecialOfferExpiredResponse
    {
        public SpecialOfferExpiredResponse()
        {

        }

        public List<VOSpecialOffer> new_offers { get; set; }
    }
}
