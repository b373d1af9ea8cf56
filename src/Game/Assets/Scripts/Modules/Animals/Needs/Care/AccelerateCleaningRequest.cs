/*
 * Paid request that speeds up cleaning of an enclosure and rewards XP for it. The price comes from
 * the "accelerate_cleaning_base" buy option with quantity 1. On execution, after the base payment
 * step, it grants XP based on the animals in the enclosure and then calls Accelerate on the care
 * module.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care
{
    public class AccelerateCleaningRequest : BasePaymentRequest<AccelerateCleaningRequest>
    {
        private EnclosureNeedCareModule _module;

        public AccelerateCleaningRequest(EnclosureNeedCareModule module) : base(CalcPrice(), 1)
        {
            _module = module;
        }

        /// <summary>
        /// Static because it is evaluated as an argument to the base constructor, before this
        /// instance's fields are set.
        /// </summary>
        private static VOPrice CalcPrice()
        {
            IPrice buyOption = ServiceLocator.Instance.GetService<IPaymentManager>().GetBuyOption("accelerate_cleaning_base");
            return new VOPrice(buyOption.Amount, buyOption.Currency);
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            EnclosureDataProvider provider = _module.Owner.GetModule<EnclosureDataProvider>();

            var animals = provider.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            var firstAnimal = animals.FirstOrDefault();
            AnimalDataProvider animalData = firstAnimal != null ? firstAnimal.GetModule<AnimalDataProvider>() : null;
            EnclosureNeedCareModule needModule = provider.Owner.GetModule<EnclosureNeedCareModule>();

            // The XP comes from the first animal's template, multiplied by the animal count. For
            // example, three animals whose care need gives 5 XP yield 15. With no animals, or no
            // need of the module's type, xp is 0 and GrantXp is still called.
            var need = animalData != null ? animalData.Template.Needs.FirstOrDefault(n => n.NeedType == needModule.NeedType) : null;
            int xp = need != null ? animals.Count() * need.Xp : 0;

            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xp, provider.Owner.Spatial.Cell.ToWorldPos());

            _module.Accelerate();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // The id is taken from the enclosure entity's ParkObjectDataProvider.
            data.Add("instance_id", _module.Owner.GetModule<ParkObjectDataProvider>().Id);
        }

        public override string CommandName
        {
            get { return "accelerateCleaning"; }
        }
    }
}
