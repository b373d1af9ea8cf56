/*
 * Condition whose Progress is the number of active special offers flagged as new. It is recounted
 * after the AllInitializedMessage and on each SpecialOffersChangedMessage sent by an
 * ISpecialOffersManager. The recount sets Progress directly and does not go through CalcProgress,
 * which returns 0.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class SpecialOffersChangedCondition : VOCondition
    {
        protected override int CalcProgress()
        {
            return 0;
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<SpecialOffersChangedMessage>(OnSpecialOffersChanged));
            Subscribe(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));
        }

        private void OnAllInitialized(AllInitializedMessage obj)
        {
            CheckActiveSpecialOffers();
        }

        private void CheckActiveSpecialOffers()
        {
            // Reset before counting so repeated recounts don't add up; three active offers with
            // two new ones give 2.
            Progress = 0;

            var specialOffers = ServiceLocator.Instance.GetService<ISpecialOffersManager>().GetActiveSpecialOffers();

            foreach (var specialOffer in specialOffers)
            {
                if(specialOffer.IsNew)
                {
                    Progress++;
                }
            }
        }

        private void OnSpecialOffersChanged(SpecialOffersChangedMessage msg)
        {
            // Messages from any other sender leave Progress unchanged.
            if (msg.Sender is ISpecialOffersManager)
            {
                CheckActiveSpecialOffers();
            }
        }

        public override string GetTaskText()
        {
            return string.Empty;
        }
    }
}
