/*
 * Contract for the special offers the user may buy. Offers are added by id or as value objects,
 * and removed one at a time, as a set, by category or all at once. They can also be bought, and
 * templates describe each offer.
 */
using System.Collections.Generic;
using Alvario.Modules.Payment;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    /// <summary>
    /// Service holding the special offers the user may buy (SpecialOffersManager).
    /// </summary>
    public interface ISpecialOffersManager : IInitializable
    {
        IEnumerable<VOSpecialOfferTemplate> Templates { get; }

        void AddSpecialOffers(List<VOSpecialOffer> specialOffers);
        void AddSpecialOffer(string specialOfferId);
        void RemoveSpecialOffer(string specialOfferId);
        void RemoveUniqueSpecialOffers(string specialOfferId);
        VOSpecialOfferTemplate GetTemplate(string id);
        List<VOSpecialOffer> GetActiveSpecialOffers();
        /// <summary>
        /// Overload of the id-based removal above that takes the offer itself.
        /// </summary>
        void RemoveSpecialOffer(VOSpecialOffer offer);
        void ClearAllSpecialOffers();
        void RemoveSpecialOffers(IEnumerable<VOSpecialOffer> offers);
        void RemoveOffersOfType(PaymentItemCategory offerType);
        void BuySpecialOffer(VOSpecialOffer offer);
        void Show();
    }
}
