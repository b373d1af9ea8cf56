/*
 * Paid request that lengthens an employee team's contract by whole days. It clears the team's
 * expired flag, adds the hired days to the statistics and announces the change. The base payment
 * request runs first in both ExecuteCommand and AddTransferData, and this request adds the team id
 * and day count after it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class ExtendEmployeeContractRequest : BasePaymentRequest<ExtendEmployeeContractRequest>
    {
        private int _days;
        private VOEmployeeTeam _employeeTeam;

        public ExtendEmployeeContractRequest(VOEmployeeTeam employeeTeam, IBasePrice price, int days) : base(price, 1)
        {
            _employeeTeam = employeeTeam;
            _days = days;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // An expired contract restarts from now, while a running one is lengthened from its
            // current end. With 5 days ordered, a team with 2 days left ends up with 7, and one
            // that ran out yesterday gets 5 from now; 86400 is the number of seconds in a day.
            if (_employeeTeam.ContractTime.GetRemainingSeconds() <= 0)
            {
                _employeeTeam.ContractTime = EpochTime.FromDelta(_days * 86400);
            }
            else
            {
                _employeeTeam.ContractTime.Add(_days * 86400);
            }
            _employeeTeam.Expired = false;
            _statistics.IncrementStat("all_employees_days_hired", _days);
            _messageBus.Publish(new EmployeesChangedMessage(this));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("employee_team_instance_id", _employeeTeam.Id);
            data.Add("days", _days);
        }

        public override string CommandName
        {
            get
            {
                return "extendEmployeeContract";
            }
        }
    }
}
