/*
 * Shows one employee slot as empty or filled. When filled, it shows the remaining contract time of
 * the employee's team. Setting Employee clears the cached team and refreshes, so the team is
 * looked up again through the employee manager by the employee's EmployeeTeamId. Extend clicks are
 * sent up the hierarchy with the employee.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeViewModel : ViewModelBehavior
    {
        public Text EmployeeDescription;
        public Image Icon;
        public GameObject EmptyState;
        public GameObject FilledState;

        private VOEmployee _employee;
        public VOEmployee Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                // Cleared so Refresh looks up the team of the new employee instead of reusing the
                // team cached for the previous one.
                _employeeTeam = null;
                Refresh();
            }
        }

        private VOEmployeeTeam _employeeTeam;

        private void Refresh()
        {
            if(Employee == null)
            {
                EmptyState.SetActive(true);
                FilledState.SetActive(false);
                return;
            }

            EmptyState.SetActive(false);
            FilledState.SetActive(true);

            if(_employeeTeam == null)
            {
                // Matches on the team's Id. FirstOrDefault yields null when no team has the
                // employee's EmployeeTeamId.
                _employeeTeam = _serviceLocator.GetService<IEmployeeManager>().EmployeeTeams.FirstOrDefault(each => each.Id == (string)_employee.EmployeeTeamId);
            }

            if (EmployeeDescription != null)
            {
                EmployeeDescription.text = DateUtils.timeSpanString(_employeeTeam.ContractTime.GetRemainingSeconds());
            }
        }

        public void OnExtendClick()
        {
            gameObject.SendMessageUpwards("OnExtendClicked", _employee);
        }
    }
}
