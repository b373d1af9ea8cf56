/*
 * Assigns an employee entity to an enclosure. ExecuteCommand writes the enclosure id into the
 * employee's data and registers the employee with the enclosure's container module. It then asks
 * each need module on the enclosure to re-check its needs. Transfer data sends the employee, team
 * and enclosure ids under the "assignEnclosure" command name.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class AssignEnlosureCommand : AbstractCommand
    {
        public override string CommandName
        {
            get { return "assignEnclosure"; }
        }

        private GameEntity _employee;
        private EnclosureDataProvider _enclosure;

        public AssignEnlosureCommand(GameEntity employee, EnclosureDataProvider enclosure)
        {
            _employee = employee;
            _enclosure = enclosure;
        }


        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Every id is read through the employee's EmployeeDataProvider module, so the entity
            // must carry that module.
            data.Add("empoyee_instance_id", _employee.GetModule<EmployeeDataProvider>().Data.Id);
            data.Add("team_instance_id", _employee.GetModule<EmployeeDataProvider>().Data.EmployeeTeamId);
            data.Add("enclosure_id", _enclosure.Id);
        }


        protected override void ExecuteCommand()
        {
            _employee.GetModule<EmployeeDataProvider>().Data.EnclosureId = _enclosure.Id;

            IEmployeeManager employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            GameEntity entity = employeeManager.GetEmployeeEntity(_employee.GetModule<EmployeeDataProvider>().Data.Id);

            _enclosure.Owner.GetModule<EnclosureContainerModule>().RegisterContainedEntity(_employee);

            // The need checks run after registration, so they see the employee already contained
            // in the enclosure.
            foreach (EnclosureNeedModule item in _enclosure.Owner.GetModules<EnclosureNeedModule>())
            {
                item.CheckEnclosureNeedHandler();
            }

        }

    }
}
