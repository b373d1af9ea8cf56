/*
 * Records one use of an enclosure object by the animals of its enclosure. It computes the XP from
 * the first animal's XP for the need type times the animal count, runs it through the charge
 * module's GetXp, and adds the result to the object's stored XP. It then consumes one charge and
 * resets the need. The XP added is sent as granted_xp.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Commands
{
    public class EnclosureObjectUsedCommand : AbstractCommand
    {
        private IEnclosureObjectChargeModule _chargeModule;
        private EnclosureNeedModule _needModule;
        private int _grantedXp;

        public EnclosureObjectUsedCommand(EnclosureNeedModule needModule, IEnclosureObjectChargeModule chargeModule)
        {
            _needModule = needModule;
            _chargeModule = chargeModule;
        }

        public override string CommandName
        {
            get { return "enclosureObjectUsed"; }
        }

        protected override void ExecuteCommand()
        {
            GameEntity enclosure = _chargeModule.Owner.GetModule<EnclosureObjectDataProvider>().EnclosureEntity;
            IEnumerable<GameEntity> animals = enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            AnimalDataProvider animalData = animals.FirstOrDefault().GetModule<AnimalDataProvider>();
            // Worked example: a need worth 4 XP with 3 animals passes 12 to GetXp, and whatever
            // GetXp returns is both stored and reported.
            _grantedXp = _chargeModule.GetXp(animalData.GetXpByNeedType(_needModule.NeedType) * animals.Count());
            _chargeModule.Xp += _grantedXp;
            _chargeModule.ConsumeCharge();
            // The need is reset using the first animal's data only, even when several animals are
            // present.
            _needModule.ResetNeed(animalData);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _chargeModule.Id);
            data.Add("granted_xp", _grantedXp);
        }
    }
}
