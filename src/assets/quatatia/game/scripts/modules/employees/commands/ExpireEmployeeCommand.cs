/*
 * Marks employee teams whose contracts have run out as expired, removes their employee entities,
 * and then announces the change. The teams are chosen once, in the constructor, by picking those
 * with zero or negative remaining contract seconds from the list passed in. That same chosen list
 * is sent as transfer data and is the list ExecuteCommand works through.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class ExpireEmployeeCommand : AbstractCommand
    {
        private readonly List<VOEmployeeTeam> _employeeTeams;
        /// <summary>
        /// Teams whose contracts had already run out when the command was built; a team that
        /// expires afterwards is not picked up by this instance.
        /// </summary>
        private readonly List<VOEmployeeTeam> _expiredEmployees;
        private readonly IEmployeeManager _employeeManager;

        public ExpireEmployeeCommand(List<VOEmployeeTeam> employeeTeams)
        {
            _employeeTeams = employeeTeams;
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            _expiredEmployees = new List<VOEmployeeTeam>();
            foreach (var employeeTeam in employeeTeams)
            {
                if (employeeTeam.ContractTime.GetRemainingSeconds() <= 0)
                {
                    _expiredEmployees.Add(employeeTeam);
                }
            }
        }

        public override string CommandName
        {
            get
            {
                return "expireEmployee";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("employee_teams", _expiredEmployees);
        }

        protected override void ExecuteCommand()
        {
            foreach (var employeeTeam in _expiredEmployees)
            {
                employeeTeam.Expired = true;
                _employeeManager.RemoveEmployeeEntities(employeeTeam);

            }
            _messageBus.Publish(new EmployeesChangedMessage(this));
        }
    }
}
