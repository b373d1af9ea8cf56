/*
 * Applies an entity update to an animal and, when its stored enclosure id differs from its current
 * enclosure, moves it. It unregisters the animal from the old container and registers it in the
 * enclosure whose park id matches. Needs are then reset and object charges revalidated. The
 * transfer data adds the animal's enclosure instance id to the base fields.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Animals.Commands
{
    public class UpdateAnimalCommand : UpdateEntityCommand
    {
        private AnimalDataProvider _animal;

        public UpdateAnimalCommand(string name, AnimalDataProvider entity)
            : base(name, entity)
        {
            _animal = entity;
        }

        protected override void ExecuteCommand()
        {
            // The base update runs first, so the comparison below sees the updated
            // EnclosureInstanceId.
            base.ExecuteCommand();

            if (_animal.Data.EnclosureInstanceId != _animal.EnclosureEntity.GetModule<ParkObjectDataProvider>().Id)
            {
                _animal.EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_animal.Owner);
                // First throws if no enclosure entity has the stored id.
                var enclosure = _animal.Owner.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES)
                    .Where(e => e.GetModule<ParkObjectDataProvider>().Id == _animal.Data.EnclosureInstanceId).First();

                EnclosureContainerModule container = enclosure.GetModule<EnclosureContainerModule>();
                bool noAnimalInside = container.GetContainedObjectsByModule<AnimalDataProvider>().Count() == 0;
                container.RegisterContainedEntity(_animal.Owner);

                foreach (EnclosureNeedModule need in enclosure.GetModules<EnclosureNeedModule>())
                {
                    // Each need module of the new enclosure recomputes its state for the arriving
                    // animal.
                    need.ResetNeed(_animal);
                }

                // Update validity of charges as new feedrange need could have been added.
                foreach (GameEntity entity in container.GetContainedObjectsByModule<IEnclosureObjectChargeModule>())
                {
                    // Charges are revalidated after registration so the new animal's needs count.
                    entity.GetModule<IEnclosureObjectChargeModule>().ValidateCharges();
                }
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("enclosure_instance_id", _entity.Owner.GetModule<AnimalDataProvider>().Data.EnclosureInstanceId);
        }
    }
}
