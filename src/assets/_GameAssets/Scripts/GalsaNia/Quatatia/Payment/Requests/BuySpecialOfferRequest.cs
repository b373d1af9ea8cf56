/*
 * Payment command that buys a special offer. After the base class charges the price,
 * ExecuteCommand runs every reward action of the offer's template locally and records each
 * action's parameters. It then removes the offer if the template is unique and clears its new
 * flag. The offer id and the recorded parameters go to the server with the payment, and any new
 * offers in the reply are added before the nested payment result is handled.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Service;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class BuySpecialOfferRequest : Requests.BasePaymentRequest<BuySpecialOfferRequest>
    {
        private VOSpecialOffer _offer;
        private ISpecialOffersManager _specialOffers;

        public BuySpecialOfferRequest(VOSpecialOffer offer, IBasePrice price) : base(price)
        {
            _specialOffers = ServiceLocator.Instance.GetService<ISpecialOffersManager>();
            _offer = offer;
            _actionParams = new System.Collections.Generic.List<Dictionary<string, object>>();
        }


        public override string CommandName
        {
            get { return "buySpecialOffer"; }
        }

        List<Dictionary<string, object>> _actionParams;

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            
            var template = _specialOffers.GetTemplate(_offer.Id);

            Dictionary<GlobalActionParam, object> globalActionParams = new Dictionary<GlobalActionParam, object>();
            // All actions share one dictionary, so a value one action stores there is visible to
            // later ones; parameters are recorded in execution order.
            foreach (IAction action in template.Actions)
            {
                action.Execute(globalActionParams);
                _actionParams.Add(action.GetParams());
            }

            if (template.Unique)
            {
                _specialOffers.RemoveUniqueSpecialOffers(_offer.Id);
            }
            // Cleared locally right after purchase, without waiting for the server reply.
            _offer.IsNew = false;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("id", _offer.Id);
            // Parameters collected in ExecuteCommand, in the order the actions ran.
            data.Add("action_params", _actionParams);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            BuySpecialOfferResponse response = new BuySpecialOfferResponse();
            Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(Newtonsoft.Json.Formatting.None), false);
            // Replacement offers are added before the payment result is processed.
            if (response.new_offers != null)
            {
                _specialOffers.AddSpecialOffers(response.new_offers);
            }

            OnPerformPurchaseResult(response.payment_response);
        }
    }
}
