/*
 * Defines a payment request that speeds up an enclosure's play need. Its price is read from the
 * "accelerate_playing_base" buy option at construction. When the request runs, it grants XP for
 * every animal in the enclosure and then calls Accelerate on the play module. The enclosure's
 * ParkObjectDataProvider id is added to the transferred data.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class AcceleratePlayingRequest : BasePaymentRequest<AcceleratePlayingRequest>
    {
        private EnclosureNeedPlayModule _module;

        public AcceleratePlayingRequest(EnclosureNeedPlayModule module) : base(CalcPrice(), 1)
        {
            _module = module;
        }

        /// <summary>
        /// Static because its result is needed for the base constructor call, before the instance
        /// exists. It copies the buy option's amount and currency into a VOPrice.
        /// </summary>
        private static VOPrice CalcPrice()
        {
            IPrice price = ServiceLocator.Instance.GetService<IPaymentManager>().GetBuyOption("accelerate_playing_base");
            return new VOPrice(price.Amount, price.Currency);
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            var enclosureDataProvider = _module.Owner.GetModule<EnclosureDataProvider>();
            var containedAnimals = enclosureDataProvider.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            var firstAnimal = containedAnimals.FirstOrDefault();
            var animal = firstAnimal != null ? firstAnimal.GetModule<AnimalDataProvider>() : null;
            var need = animal != null ? animal.Template.Needs.FirstOrDefault(n => n.NeedType == _module.NeedType) : null;
            // XP is the animal count times the first animal's Xp for this need. For example, 3
            // animals with Xp 20 give 60. When the enclosure is empty or that animal lacks the
            // need, XP is 0.
            var xp = need != null ? containedAnimals.Count() * need.Xp : 0;
            // XP is granted at the enclosure's cell position before the need is accelerated.
            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xp, enclosureDataProvider.Owner.Spatial.Cell.ToWorldPos());
            _module.Accelerate();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _module.Owner.GetModule<ParkObjectDataProvider>().Id);
        }

        public override string CommandName
        {
            get
            {
                return "acceleratePlaying";
            }
        }
    }
}
