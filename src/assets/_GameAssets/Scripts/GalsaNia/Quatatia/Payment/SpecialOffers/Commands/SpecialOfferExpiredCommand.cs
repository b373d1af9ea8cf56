/*
 * Command that retires expired special offers. It flags each offer as expiring, removes them from
 * the offer manager, sends their id values to the server and adds any replacement offers from the
 * reply.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class SpecialOfferExpiredCommand : AbstractCommand
    {
        IEnumerable<VOSpecialOffer> _offers;
        ISpecialOffersManager _specialOffers;

        public SpecialOfferExpiredCommand(IEnumerable<VOSpecialOffer> offers, ISpecialOffersManager specialOffers)
        {
            // A list copy, so later changes to the caller's sequence don't change which offers are
            // flagged, removed and reported.
            _offers = offers.ToList();
            _specialOffers = specialOffers;
        }

        public override string CommandName
        {
            get { return "specialOfferExpired"; }
        }

        protected override void ExecuteCommand()
        {
            foreach (VOSpecialOffer offer in _offers)
            {
                // The flag is set on the shared offer objects before removal, so other holders of
                // them see it.
                offer.Expiring = true;
            }
            ServiceLocator.Instance.GetService<ISpecialOffersManager>().RemoveSpecialOffers(_offers);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // One raw id value per offer, in list order.
            var offerIds = _offers.Select(each => each.Id.Value).ToList();
            data.Add("offers", offerIds);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            SpecialOfferExpiredResponse response = new SpecialOfferExpiredResponse();
            Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(Newtonsoft.Json.Formatting.None), false);
            if (response.new_offers != null)
            {
                _specialOffers.AddSpecialOffers(response.new_offers);
            }
        }
    }
}
