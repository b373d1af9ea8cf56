/*
 * Paid request that finishes an enclosure's feeding at once. Its price comes from the payment
 * manager's "accelerate_feeding_base" buy option. On execution it grants the player premium-food
 * XP for the enclosure's animals, then accelerates the food module.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Food
{
    public class AccelerateFeedingRequest : BasePaymentRequest<AccelerateFeedingRequest>
    {
        private EnclosureNeedFoodModule _module;

        public AccelerateFeedingRequest(EnclosureNeedFoodModule module)
            : base(CalcPrice(), 1)
        {
            _module = module;
        }

        private static VOPrice CalcPrice()
        {
            IPrice buyOption = ServiceLocator.Instance.GetService<IPaymentManager>().GetBuyOption("accelerate_feeding_base");
            return new VOPrice(buyOption.Amount, buyOption.Currency);
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            EnclosureDataProvider enclosure = _module.Owner.GetModule<EnclosureDataProvider>();
            var animals = enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            var firstAnimal = animals.FirstOrDefault();
            // The XP rate is read from the first animal's template only, so every animal in the
            // enclosure is credited at that rate.
            AnimalDataProvider animal = firstAnimal != null ? firstAnimal.GetModule<AnimalDataProvider>() : null;
            var need = animal != null ? animal.Template.Needs.FirstOrDefault(n => n.NeedType == NeedType.Food) : null;
            // For example, 3 animals and a premium food XP gain of 5 give 15 XP. An empty
            // enclosure, or a template without a Food need, gives 0, and GrantXp is still called.
            int xp = need != null ? animals.Count() * need.GetXpGain(FoodType.Premium) : 0;
            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xp, enclosure.Owner.Spatial.Cell.ToWorldPos());
            // XP is granted before the acceleration, using the animal count as it stands at that
            // moment.
            _module.Accelerate();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // The payload identifies the accelerated enclosure by the park-object id of the food
            // module's owner.
            data.Add("instance_id", _module.Owner.GetModule<ParkObjectDataProvider>().Id);
        }

        public override string CommandName
        {
            get { return "accelerateFeeding"; }
        }
    }
}
