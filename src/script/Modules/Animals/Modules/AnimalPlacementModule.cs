/*
 * Placement module for animals that blocks moving an animal while any of its needs is active, that
 * is, while ActiveNeeds holds at least one true value. All other placement behaviour comes from
 * EntityPlacementModule.
 */
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Animals.Modules
{
    public class AnimalPlacementModule : EntityPlacementModule
    {
        private AnimalDataProvider _animal;

        public AnimalPlacementModule(AnimalDataProvider animal, IInputManager manager, bool rotatable, IMessageBus bus, int stepSize = 1)
            : base(manager, rotatable, bus, stepSize)
        {
            _animal = animal;
        }

        protected override bool MoveEnabled
        {
            get { return !_animal.Data.ActiveNeeds.Values.Any(e => e == true); }
        }
    }
}
