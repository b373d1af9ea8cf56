/*
 * Flips the animal's gender to its opposite and refreshes its growth render state so the visuals
 * match. Only the animal's data id is sent as transfer data.
 */
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Commands
{
    public class ChangeAnimalGenderCommand : AbstractCommand
    {
        private AnimalDataProvider _animal;

        public ChangeAnimalGenderCommand(AnimalDataProvider animal)
        {
            _animal = animal;
        }

        public override string CommandName => "changeAnimalGender";

        protected override void ExecuteCommand()
        {
            _animal.Data.Gender = _animal.Data.Gender.Opposite();
            // The render state depends on gender, so it must be refreshed after the change.
            _animal.Owner.GetModule<AnimalGrowthModule>().RefreshRenderState();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("id", _animal.Data.Id);
        }
    }
}
