/*
 * Serves as the base for commands that log employee work. A subclass calls UpdateWorkLog, which
 * stores the work type and forwards the work type, XP and amount to the employee manager.
 * AddTransferData later sends the employee, team and stored work type.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public abstract class AbstractEmployeeWorkLogCommand : AbstractCommand
    {
        protected IEmployee _employee;
        private IEmployeeManager _employeeManager;
        /// <summary>
        /// Set only by UpdateWorkLog, so transfer data built before that call carries the enum's
        /// default value.
        /// </summary>
        private EmployeeWorkType _workType;

        public AbstractEmployeeWorkLogCommand(IEmployee employee)
        {
            _employee = employee;
            // The employee manager is resolved once, when the command is constructed.
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("employee_instance_id", _employee.Id);
            data.Add("work_type", _workType);
            data.Add("employee_team_instance_id", _employee.EmployeeTeamId);
        }

        protected void UpdateWorkLog(EmployeeWorkType workType, int collectedXP, int amount = 1)
        {
            _workType = workType;

            _employeeManager.UpdateWorkLog(_employee, workType, collectedXP, amount);
        }
    }
}
