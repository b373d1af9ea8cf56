/*
 * Pays out the XP stored on an enclosure object. The XP is split evenly among the enclosure's
 * animals, with any remainder granted at the object's cell; with no animals, the whole amount is
 * granted at the object's center cell. The stored XP is then reset to zero, and the amount split
 * among animals is sent as client_xp.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Commands
{
    public class CollectEnclosureObjectXpCommand : AbstractCommand
    {
        private EnclosureObjectDataProvider _dataProvider;
        private int _calculatedXP;

        public CollectEnclosureObjectXpCommand(EnclosureObjectDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public override string CommandName
        {
            get { return "collectEnclosureObjectXp"; }
        }

        protected override void ExecuteCommand()
        {
            GatherXP();
        }

        private void GatherXP()
        {
            var animals = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            var count = animals.Count();
            if (count > 0)
            {
                int xp = _dataProvider.Data.Xp;
                //we set _calculatedXP because later _dataProvider.Data may not be valid anymore
                _calculatedXP = xp;
                // Worked example: 10 XP and 3 animals give 3 XP at each animal's cell, and the
                // rest of 1 goes to the object's cell.
                int xpPerAnimal = count > 0 ? xp / count : 0;
                int rest = xp % count;
                foreach (var gameEntity in animals)
                {
                    ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xpPerAnimal, gameEntity.Spatial.Cell.ToWorldPos(), overrideRoutine: true);
                }
                if (rest > 0)
                {
                    ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(rest, _dataProvider.Owner.Spatial.Cell.ToWorldPos(), overrideRoutine: true);
                }
            }
            else
            {
                // With no animals the full stored XP is granted at the object's center cell, and
                // _calculatedXP keeps its value.
                ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(_dataProvider.Data.Xp, _dataProvider.Owner.Spatial.CenterCell.ToWorldPos(), overrideRoutine: true);
            }
            // Cleared after granting so the same XP cannot be collected twice.
            _dataProvider.Data.Xp = 0;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            // Reports the amount captured in GatherXP, which stays 0 when the enclosure had no
            // animals.
            data.Add("client_xp", _calculatedXP);
        }
    }
}
