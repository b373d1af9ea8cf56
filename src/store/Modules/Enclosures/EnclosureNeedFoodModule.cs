/*
 * Drives the enclosure's food need on top of the shared enclosure need logic. Whether the need is
 * due is read from the stored FoodTime. Clicking the pin or accelerating publishes a feeding UI
 * message whose last argument tells whether the enclosure holds a feeding trough. Accelerate first
 * resets the need through each contained animal and leaves input mode.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Food;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class EnclosureNeedFoodModule : EnclosureNeedModule
    {
        private IInputManager _inputManager;

        public EnclosureNeedFoodModule(IInputManager inputManager, IMessageBus messageBus, EnclosureDataProvider enclosure, EnclosureContainerModule containerModule, PinModule pinModule)
            : base(inputManager, messageBus, enclosure, containerModule, pinModule)
        {
            _inputManager = inputManager;
        }

        public override NeedType NeedType
        {
            get { return NeedType.Food; }
        }

        public override bool HasNeed()
        {
            // A null FoodTime means no feeding is scheduled; the need is due once the remaining
            // seconds reach zero or less.
            return _enclosure.Data.FoodTime != null && _enclosure.Data.FoodTime.GetRemainingSeconds() <= 0;
        }

        public override void SetNeed(EpochTime time)
        {
            _enclosure.Data.FoodTime = time;
        }

        protected override void NeedPinClicked()
        {
            // Only presence matters: whether any trough is found decides the flag.
            var feedingTrough = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<FeedingTroughModule>().FirstOrDefault();
            if (feedingTrough != null)
            {
                _messageBus.Publish(new ToggleFeedingUIMessage(this, true, _enclosure, true));
            }
            else
            {
                _messageBus.Publish(new ToggleFeedingUIMessage(this, true, _enclosure, false));
            }
        }

        public void Accelerate()
        {
            var animals = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();

            foreach (var animal in animals)
            {
                ResetNeed(animal.GetModule<AnimalDataProvider>());
            }

            // Unlike the care and play modules, the message published afterwards keeps its second
            // argument true instead of closing the UI, and it repeats the trough check of a pin
            // click.
            _inputManager.StopInputMode();

            var feedingTrough = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<FeedingTroughModule>().FirstOrDefault();
            if (feedingTrough != null)
            {
                _messageBus.Publish(new ToggleFeedingUIMessage(this, true, _enclosure, true));
            }
            else
            {
                _messageBus.Publish(new ToggleFeedingUIMessage(this, true, _enclosure, false));
            }
        }
    }
}
