/*
 * Makes a baby animal adult by clearing its adult time. Only the animal id is sent as transfer
 * data.
 */
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Commands
{
    public class GrowAnimalCommand : AbstractCommand
    {
        private AnimalDataProvider _animal;
        public GrowAnimalCommand(AnimalDataProvider animal)
        {
            _animal = animal;
        }

        public override string CommandName => "growAnimal";

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("id", _animal.Id);
        }

        protected override void ExecuteCommand()
        {
            // A null AdultTime is what marks an adult: the context menu then hides the baby
            // section.
            _animal.Data.AdultTime = null;
        }
    }
}
