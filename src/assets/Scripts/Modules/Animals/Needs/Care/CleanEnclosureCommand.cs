/*
 * Grants XP for cleaning an enclosure and then resets the enclosure's care need. The XP is the
 * number of animals in the enclosure times the XP that the first animal's template gives for the
 * need module's type. It is granted at the enclosure's cell, and the reset goes through the need
 * module with that first animal.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care
{
    public class CleanEnclosureCommand : AbstractCommand
    {
        private EnclosureDataProvider _enclosure;

        public CleanEnclosureCommand(EnclosureDataProvider enclosure)
        {
            _enclosure = enclosure;
        }

        public override string CommandName
        {
            get { return "cleanEnclosure"; }
        }

        protected override void ExecuteCommand()
        {
            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            AnimalDataProvider firstAnimal = animals.FirstOrDefault().GetModule<AnimalDataProvider>();
            EnclosureNeedCareModule needModule = _enclosure.Owner.GetModule<EnclosureNeedCareModule>();

            // Example: 3 animals at 10 XP for this need type give 3 * 10 = 30 XP.
            var xpGain = animals.Count() * firstAnimal.GetXpByNeedType(needModule.NeedType);
            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xpGain, _enclosure.Owner.Spatial.Cell.ToWorldPos());

            needModule.ResetNeed(firstAnimal);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _enclosure.Id);
        }
    }
}
