/*
 * Employee work command that satisfies one need of the animals in an enclosure and logs the XP
 * earned for it. The base amount is the first animal's XP for the need type times the number of
 * contained animals. If the need module has a charge module, that module turns the amount into the
 * final XP and then uses up a charge; otherwise the amount is used as is. The need is then reset
 * and the XP is recorded under the work type matching the need.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class SatisfyAnimalNeedEmployeeWorkLogCommand : AbstractEmployeeWorkLogCommand
    {
        private readonly EnclosureNeedModule _needModule;

        public SatisfyAnimalNeedEmployeeWorkLogCommand(IEmployee employee, EnclosureNeedModule needModule) : base(employee)
        {
            _needModule = needModule;
        }

        public override string CommandName
        {
            get
            {
                return "employeeSatisfyAnimalNeed";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _needModule.EnclosureDataProvider.Id);
            data.Add("need_type", _needModule.NeedType.ToString().ToLower());
        }

        protected override void ExecuteCommand()
        {
            int xp = 0;
            var animals = _needModule.EnclosureContainterModule.GetContainedObjectsByModule<AnimalDataProvider>();
            // For example, 4 animals worth 5 XP each for this need give 20. At least one animal is
            // required, since First throws on an empty sequence.
            var countedXp = (animals.First().GetModule<AnimalDataProvider>().GetXpByNeedType(_needModule.NeedType) * animals.Count());

            var chargeModule = _needModule.GetEnclosureObjectChargeModule();
            if (chargeModule != null)
            {
                xp = chargeModule.GetXp(countedXp);
                chargeModule.ConsumeCharge();
            }
            else
            {
                xp = countedXp;
            }

            _needModule.ResetNeed(animals.First().GetModule<AnimalDataProvider>());

            UpdateWorkLog(_needModule.GetEmployeeWorkType(_needModule.NeedType), xp);
        }
    }
}
