/*
 * Resolves a breeding that did not succeed. It finds the two parent animals, grants experience,
 * clears the slot, records a statistic and shows a failure popup. MultiblePossibleNotificationData
 * is the popup's data type, and the slot id is the only transfer data this command adds.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
    public class MultiblePossibleNotificationData : StandardNotificationData
    {
        public MultiblePossibleNotificationData() : base()
        {

        }

        /// <summary>
        /// Equality is by reference, so two instances with the same title and content are never
        /// equal.
        /// </summary>
        public override bool Equals(INotificationData other)
        {
            return this == other;
        }
    }

    public class BreedingFailedCommand : AbstractCommand
    {
        VOBreedingSlot _slot;
        IBreedingManager _breedingManager;
        IConstructionManager _constructions;

        int _chance;
        /// <summary>
        /// chance is stored for the statistic increment, not used to decide any outcome here.
        /// </summary>
        public BreedingFailedCommand(VOBreedingSlot slot, int chance)
        {
            _slot = slot;
            _breedingManager = ServiceLocator.Instance.GetService<IBreedingManager>();
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();

            _chance = chance;
        }

        public override string CommandName
        {
            get { return "breedingFailed"; }
        }

        protected override void ExecuteCommand()
        {
            var animalEntities = _instanceManager.Main.EntityManager.GetEntitiesOfType(Park.GameEntityTypeZoo.ANIMALS);

            // Parents are found among all park animals by the ids stored in the slot's current
            // breeding, and First throws if either is missing. This lookup runs before
            // CleanUpBreeding is handed the same slot.
            var parentAnimal = animalEntities.First(e => e.GetModule<Animals.Park.AnimalDataProvider>().Id == _slot.CurrentBreeding.MaleId);
            var parentAnimal2 = animalEntities.First(e => e.GetModule<Animals.Park.AnimalDataProvider>().Id == _slot.CurrentBreeding.FemaleId);

            // A fixed 100 XP is granted at the world position of the male parent's cell.
            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(100, parentAnimal.Spatial.Cell.ToWorldPos(), true, false);

            _breedingManager.CleanUpBreeding(this._slot);

            // The stat key is the male's template id with _breeding_bonus appended, and it is
            // raised by chance; for example, a chance of 15 adds 15.
            _statistics.IncrementStat(parentAnimal.GetModule<Animals.Park.AnimalDataProvider>().Template.Id + "_breeding_bonus", _chance);

            var item = parentAnimal.GetModule<Animals.Park.AnimalDataProvider>();

            // The popup's animal name and icon come from the male parent's construction plan
            // product.
            var animalProduct = this._constructions.GetPlanForObject((string)item.Template.Id).ProductTemplate;
            var productName = animalProduct.Translation;
            var productIcon = animalProduct.Skin;
            // The popup has a single OK button, and its failure text names the animal.
            _messageBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {new NotificationButton(Loca.Get("alert_button_ok"))}, new MultiblePossibleNotificationData
            {
                Title = Loca.Get("breeding_failed_title"),
                Content = Loca.Get("breeding_failed_text", new[] { "animal", productName }),
                Icon = productIcon
            })));
        }


        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("slot_id", this._slot.Id);
        }
    }
}
