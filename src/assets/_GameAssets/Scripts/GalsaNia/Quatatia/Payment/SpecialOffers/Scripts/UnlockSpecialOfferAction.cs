/*
 * Trigger action that adds the special offer whose id was loaded from "offer_id" to the
 * service-located offer manager; the global action parameters are not used.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class AddSpecialOfferAction : VOAction
    {
        public AddSpecialOfferAction()
        {
        }

        [JsonProperty("offer_id")]
        public string OfferId { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            ServiceLocator.Instance.GetService<ISpecialOffersManager>().AddSpecialOffer(OfferId);
        }
    }
}
