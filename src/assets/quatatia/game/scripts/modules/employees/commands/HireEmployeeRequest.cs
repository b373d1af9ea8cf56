/*
 * Paid request that fills a building's employee slot with a team for a number of days. If the slot
 * already names a team, that team gets a fresh contract counted from now and its employees are
 * spawned. Otherwise a new team with new ids is built from the template, with one employee per
 * template entry; it is linked to the building's slot and spawned, and a hired message carries the
 * resulting entity. On both paths the base payment request runs first, and the hired days are
 * counted and an employees-changed message is published at the end.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class HireEmployeeRequest : BasePaymentRequest<HireEmployeeRequest>
    {
        private IFactoryManager _factoryManager;
        private VOBuilding _building;
        private VOEmployeeSlot _employeeSlot;
        private VOEmployeeTeamTemplate _employeeTeamTemplate;
        private int _days;
        private MongoId _forcedTeamId;
        private List<MongoId> _forcedEmployeeIds;
        private readonly IEmployeeManager _employeeManager;

        public HireEmployeeRequest(VOBuilding building, VOEmployeeSlot employeeSlot, VOEmployeeTeamTemplate employeeTeamTemplate, VOPrice price, int days) : base(price, 1)
        {
            _building = building;
            _employeeSlot = employeeSlot;
            _employeeTeamTemplate = employeeTeamTemplate;
            _days = days;
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // A slot that already names a team reuses it, so that team keeps its ids and its
            // employees' work logs instead of getting new ones.
            if (_employeeSlot.EmployeeTeamId != null)
            {
                VOEmployeeTeam employeeTeam = _employeeManager.GetEmployeeTeamForSlot(_employeeSlot);
                // Employees team there?? extend!
                employeeTeam.Expired = false;
                // The contract is replaced, not extended: any time left is dropped and the new end
                // is now plus days times 86400 seconds, so 3 days gives 259200 seconds.
                employeeTeam.ContractTime = Helper.EpochTime.FromDelta(_days * 86400);
                foreach (VOEmployee employee in employeeTeam.Employees)
                {
                    _employeeManager.SpawnEmployee(employee);
                }
            }
            else
            {
                VOEmployeeTeam employeeTeam = new VOEmployeeTeam
                {
                    Id = MongoId.CreateNew(),
                    EmployeesTeamId = _employeeTeamTemplate.Id,
                    ContractTime = Helper.EpochTime.FromDelta(_days * 86400),
                    Expired = false,
                    Employees = new List<VOEmployee>()
                };
                // The team id and employee ids made here are remembered so they can be sent as
                // forced ids in the transfer data.
                _forcedTeamId = employeeTeam.Id;
                _forcedEmployeeIds = new List<MongoId>();
                foreach (var employeeId in _employeeTeamTemplate.Employees)
                {
                    VOEmployee employee = new VOEmployee
                    {
                        Id = MongoId.CreateNew(),
                        employee_id = employeeId,
                        WorkLog = new List<VOEmployeeWork>()
                    };
                    employeeTeam.Employees.Add(employee);
                    _forcedEmployeeIds.Add(employee.Id);

                }

                // The slot is found in the building's own slot list by id, and that entry receives
                // the new team id.
                _building.EmployeeSlots.FirstOrDefault(each => { return each.Id == _employeeSlot.Id; }).EmployeeTeamId = employeeTeam.Id;

                GameEntity employeeEntity = _employeeManager.SpawnEmployeeTeam(employeeTeam);

                _messageBus.Publish(new EmployeeHiredMessage(this, employeeEntity));
            }
            
            _statistics.IncrementStat("all_employees_days_hired", _days);
            _messageBus.Publish(new EmployeesChangedMessage(this));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("building_instance_id", _building.Id.Value);
            data.Add("slot_instance_id", _employeeSlot.Id);
            data.Add("template_id", _employeeTeamTemplate.Id);
            data.Add("days", _days);

            // The forced ids are set only in the new-team branch of ExecuteCommand. They are
            // therefore sent only when that branch has run before this data is built; a reused
            // team sends none.
            if (_forcedTeamId != null)
            {
                data.Add("forced_team_id", _forcedTeamId);
                data.Add("forced_employee_ids", _forcedEmployeeIds);
            }
        }

        public override string CommandName
        {
            get
            {
                return "hireEmployee";
            }
        }
    }
}
