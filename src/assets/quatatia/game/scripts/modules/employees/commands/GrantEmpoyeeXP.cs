/*
 * Collects the XP an employee has built up in its work log and grants it to the player's level.
 * ExecuteCommand walks every work entry and skips those without positive XP. For each remaining
 * entry it shows a localized scrolling message at the employee's cell, adds the entry's XP to a
 * running total, and zeroes the entry's XP and amount. It then grants the total once, at the
 * cell's world position, and announces the change.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class GrantEmployeeXP : AbstractCommand
    {
        private EmployeeDataProvider _employeeDataProvider;
        private IUserLevelProvider _userLevel;

        public GrantEmployeeXP(EmployeeDataProvider employeeDataProvider)
        {
            _employeeDataProvider = employeeDataProvider;
            _userLevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();
        }

        public override string CommandName
        {
            get
            {
                return "grantEmployeeXP";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _employeeDataProvider.Data.Id);
            data.Add("employee_team_id", _employeeDataProvider.Data.EmployeeTeamId);
        }

        protected override void ExecuteCommand()
        {
            int xpAmount = 0;
            foreach (VOEmployeeWork work in _employeeDataProvider.Data.WorkLog)
            {
                if (work.XPCollected <= 0)
                {
                    continue;
                }
                // The localization key is built from the lower-cased work type, as
                // "work_<type>_done", with the entry's amount filled into the "amount"
                // placeholder.
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("work_" + work.WorkType.ToString().ToLower() + "_done", new string[] { "amount", work.Amount.ToString() }),
                    Color.white, _employeeDataProvider.Owner.Spatial.Cell));
                // Entries holding 12, 0 and 5 XP give two messages and a grant of 17. Zeroing each
                // entry afterwards keeps the same XP from being granted twice.
                xpAmount += work.XPCollected;
                work.XPCollected = 0;
                work.Amount = 0;
            }
            _userLevel.GrantXp(xpAmount, _employeeDataProvider.Owner.Spatial.Cell.ToWorldPos());
            _messageBus.Publish(new EmployeesChangedMessage(this));
        }
    }
}
