/*
 * Removes an employee from an enclosure. ExecuteCommand clears the employee's enclosure id to null
 * and unregisters the employee from the enclosure's container module. Unlike the assign command,
 * it takes the enclosure as a GameEntity and reads the id from that entity's
 * EnclosureDataProvider. It also does not trigger need-module checks. Transfer data sends the
 * employee, team and enclosure ids.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class DismissEnclosureCommand : AbstractCommand
    {
        public override string CommandName
        {
            get { return "dismissEnclosure"; }
        }

        private GameEntity _employee;
        private GameEntity _enclosure;

        public DismissEnclosureCommand(GameEntity employee, GameEntity enclosure)
        {
            _employee = employee;
            _enclosure = enclosure;
        }


        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("empoyee_instance_id", _employee.GetModule<EmployeeDataProvider>().Data.Id);
            data.Add("team_instance_id", _employee.GetModule<EmployeeDataProvider>().Data.EmployeeTeamId);
            // The enclosure entity must carry an EnclosureDataProvider module for its id to be
            // read.
            data.Add("enclosure_id", _enclosure.GetModule<EnclosureDataProvider>().Data.Id);
        }

        protected override void ExecuteCommand()
        {
            // Null marks the employee as not assigned to any enclosure.
            _employee.GetModule<EmployeeDataProvider>().Data.EnclosureId = null;

            IEmployeeManager employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            GameEntity entity = employeeManager.GetEmployeeEntity(_employee.GetModule<EmployeeDataProvider>().Data.Id);

            _enclosure.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_employee);
        }
    }
}
