/*
 * An update command for an enclosure. On top of the base transfer data, it adds the current cell
 * of every animal, enclosure object and enclosure deco inside the enclosure. Each group goes into
 * its own list under a fixed key, so they can be restored after the update.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class UpdateEnclosureCommand : UpdateEntityCommand
    {
        public UpdateEnclosureCommand(string name, ParkObjectDataProvider entity) : base(name, entity)
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Base data is added first. Dictionary.Add throws if a key below already exists, so
            // the base data must not use these three keys.
            base.AddTransferData(data);

            var animalPositions = new List<Cell>();
            var enclosure = _entity.Owner.GetModule<EnclosureContainerModule>();
            // Only the position of each contained object is stored, one cell per object, in the
            // container's order.
            foreach (var animal in enclosure.GetContainedObjectsByModule<AnimalDataProvider>())
            {
                animalPositions.Add(animal.Spatial.Cell);
            }

            var enclosureObjectPositions = new List<Cell>();
            foreach (var obj in enclosure.GetContainedObjectsByModule<EnclosureObjectDataProvider>())
            {
                enclosureObjectPositions.Add(obj.Spatial.Cell);
            }

            var enclosureDecoPositions = new List<Cell>();
            foreach (var obj in enclosure.GetContainedObjectsByModule<EnclosureDecoDataProvider>())
            {
                enclosureDecoPositions.Add(obj.Spatial.Cell);
            }

            data.Add("animal_positions", animalPositions);
            data.Add("enclosure_object_positions", enclosureObjectPositions);
            data.Add("enclosure_deco_positions", enclosureDecoPositions);
        }
    }
}
