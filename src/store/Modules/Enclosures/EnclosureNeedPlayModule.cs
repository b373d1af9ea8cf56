/*
 * Drives the enclosure's play need on top of the shared enclosure need logic. Whether the need is
 * due is read from the stored PlayTime. A pin click publishes a message to open the play UI.
 * Accelerate resets the need through each contained animal, leaves input mode and publishes the
 * same message with its second argument false.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class EnclosureNeedPlayModule : EnclosureNeedModule
    {
        private IInputManager _inputManager;

        public EnclosureNeedPlayModule(IInputManager inputManager, IMessageBus messageBus, EnclosureDataProvider enclosure, EnclosureContainerModule containerModule, PinModule pinModule)
            : base(inputManager, messageBus, enclosure, containerModule, pinModule)
        {
            _inputManager = inputManager;
        }

        public override NeedType NeedType
        {
            get { return NeedType.Play; }
        }

        public override bool HasNeed()
        {
            // A null PlayTime means no play is scheduled; otherwise the need is due once no
            // seconds remain.
            return _enclosure.Data.PlayTime != null && _enclosure.Data.PlayTime.GetRemainingSeconds() <= 0;
        }

        public override void SetNeed(EpochTime time)
        {
            _enclosure.Data.PlayTime = time;
        }

        protected override void NeedPinClicked()
        {
            _messageBus.Publish(new TogglePlayUIMessage(this, true, _enclosure));
        }

        public void Accelerate()
        {
            // As in the other need modules, the last contained animal with a play need sets the
            // next PlayTime.
            var animals = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();

            foreach (var animal in animals)
            {
                ResetNeed(animal.GetModule<AnimalDataProvider>());
            }

            _inputManager.StopInputMode();
            _messageBus.Publish(new TogglePlayUIMessage(this, false, _enclosure));
        }
    }
}
