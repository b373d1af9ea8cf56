/*
 * Employee work command that recharges an enclosure object's charge module. To the base work-log
 * transfer data it adds the enclosure's id and the charge module's id. Its ExecuteCommand only
 * calls ReCharge on the module.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class RechargeEnclousreObjectChargeModuleWorkLogCommand : AbstractEmployeeWorkLogCommand
    {
        private readonly IEnclosureObjectChargeModule _chargeModule;
        private readonly EnclosureDataProvider _dataProvider;

        public RechargeEnclousreObjectChargeModuleWorkLogCommand(IEmployee employee, EnclosureDataProvider dataProvider, IEnclosureObjectChargeModule chargeModule) : base(employee)
        {
            _dataProvider = dataProvider;
            _chargeModule = chargeModule;
        }

        public override string CommandName
        {
            get
            {
                return "employeeRechargeEnclousreObject";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("instance_id", _dataProvider.Id);
            data.Add("object_instance_id", _chargeModule.Id);
        }

        protected override void ExecuteCommand()
        {
            _chargeModule.ReCharge();
        }
    }
}
