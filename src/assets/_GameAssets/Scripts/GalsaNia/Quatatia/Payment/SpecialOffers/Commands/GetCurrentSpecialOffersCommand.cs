/*
 * Command that refreshes the special offer list from the server. ExecuteCommand clears all current
 * offers locally and sends no data; ActionDone adds whatever offers the reply lists under
 * "new_offers".
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Service;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class GetCurrentSpecialOffersCommand : AbstractCommand
    {
        ISpecialOffersManager _specialOffers;
        public GetCurrentSpecialOffersCommand(ISpecialOffersManager specialOffers)
        {
            _specialOffers = specialOffers;
        }

        public override string CommandName
        {
            get { return "getCurrentOffers"; }
        }

        protected override void ExecuteCommand()
        {
            // Clears through the service locator's manager, while ActionDone adds to the manager
            // given to the constructor.
            ServiceLocator.Instance.GetService<ISpecialOffersManager>().ClearAllSpecialOffers();
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            // Reuses the expired-offer reply shape, since only new_offers is read; a reply without
            // it leaves the list empty.
            SpecialOfferExpiredResponse response = new SpecialOfferExpiredResponse();
            Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(Newtonsoft.Json.Formatting.None), false);
            if(response.new_offers != null)
            {
                _specialOffers.AddSpecialOffers(response.new_offers);
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // noop
        }
    }
}
