/*
 * Applies a base entity update and then checks whether the object now belongs to a different
 * enclosure. It compares the enclosure id stored in the object's data with the id of the enclosure
 * entity it is currently linked to. On a mismatch the object is moved to the enclosure matching
 * the stored id, and its charges are emptied. The stored id is sent with the command.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Commands
{
    public class UpdateEnclosureObjectCommand : UpdateEntityCommand
    {
        private EnclosureObjectDataProvider _enclosureObject;

        public UpdateEnclosureObjectCommand(string name, EnclosureObjectDataProvider entity) : base(name, entity)
        {
            _enclosureObject = entity;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // A mismatch means the update assigned the object to another enclosure, so the
            // container registrations must follow it.
            if (_enclosureObject.Data.EnclosureInstanceId != _enclosureObject.EnclosureEntity.GetModule<ParkObjectDataProvider>().Id)
            {
                _enclosureObject.EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_enclosureObject.Owner);
                var entity = _enclosureObject.Owner.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES)
                    .Where(e => e.GetModule<ParkObjectDataProvider>().Id == _enclosureObject.Data.EnclosureInstanceId).First();
                EnclosureContainerModule module = entity.GetModule<EnclosureContainerModule>();
                module.RegisterContainedEntity(_enclosureObject.Owner);
                EnclosureObjectChargeModule chargeModule = _enclosureObject.Owner.GetModule<EnclosureObjectChargeModule>();
                if (chargeModule != null)
                {
                    // A moved object starts with no charges and an XP factor of 1.
                    chargeModule.SetCharges(0);
                    chargeModule.SetXpFactor(1);
                }
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("enclosure_instance_id", _enclosureObject.Data.EnclosureInstanceId);
        }
    }
}
