/*
 * Shows one employee team's contract state. It refreshes every timer tick and on each
 * employees-changed message. Setting EmployeeTeam looks up the team's template from the employee
 * manager, then refreshes. A null team shows the empty state. While contract time remains, the
 * countdown text and the early-extend button are shown; otherwise the expired text and the normal
 * extend button are shown. Extend clicks send the team upward.
 */
using System;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeTeamViewModel : ViewModelBehavior
    {
        public Text ContractDescription;
        public Text ContractDescriptionPoetsen;
        public EmployeeTeamImage TeamImage;
        public GameObject EmptyState;
        public GameObject FilledState;
        public GameObject ExtendButton;
        public GameObject ExtendPrematurelyButton;

        private VOEmployeeTeam _employeeTeam;
        public VOEmployeeTeam EmployeeTeam
        {
            get { return _employeeTeam; }
            set
            {
                _employeeTeam = value;
                if (_employeeTeam != null)
                {
                    // Needs Init to have run, since _employeeManager is assigned there. When null
                    // is assigned, the previous template is kept, but Refresh then returns before
                    // using it.
                    _template = _employeeManager.TeamTemplates.GetTemplate(_employeeTeam.EmployeesTeamId);
                }
                Refresh();
            }
        }

        private VOEmployeeTeamTemplate _template = null;
        private IEmployeeManager _employeeManager;

        override protected void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<EmployeesChangedMessage>(OnEmployeeChanged));
            this._employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            
            // The timer drives OnTimerTick, which re-runs Refresh so the countdown text stays
            // current. DeInit stops it.
            StartTimer(1.0f);
        }

        protected override void DeInit()
        {
            base.DeInit();

            StopTimer();
        }

        override protected void OnTimerTick()
        {
            base.OnTimerTick();

            Refresh();
        }

        private void OnEmployeeChanged(EmployeesChangedMessage obj)
        {
            this.Refresh();
        }

        private void Refresh()
        {
            if(EmployeeTeam == null)
            {
                EmptyState.SetActive(true);
                FilledState.SetActive(false);
                return;
            }

            EmptyState.SetActive(false);
            FilledState.SetActive(true);

            if (ContractDescription != null)
            {
                // A missing contract time and zero remaining seconds both fall through to the
                // expired branch.
                if (_employeeTeam.ContractTime != null && _employeeTeam.ContractTime.GetRemainingSeconds() > 0)
                {
                    ContractDescription.gameObject.SetActive(false);
                    ContractDescriptionPoetsen.gameObject.SetActive(true);

                	// The label and the formatted remaining time are put on separate lines.
                	ContractDescriptionPoetsen.text = Loca.Get("employee_expired_window_expiring_time") + "\n" + DateUtils.timeSpanString(_employeeTeam.ContractTime.GetRemainingSeconds());
                    this.ExtendPrematurelyButton.SetActive(true);
                    this.ExtendButton.SetActive(false);
                }
                else
                {
                    ContractDescriptionPoetsen.gameObject.SetActive(false);
                    ContractDescription.gameObject.SetActive(true);

                    ContractDescription.text = Loca.Get("employee_expired_window_expired_text");
                    this.ExtendPrematurelyButton.SetActive(false);
                    this.ExtendButton.SetActive(true);
                }

            }

            if (TeamImage != null)
            {
                // Set again on every refresh, including timer ticks.
                TeamImage.Template = _template;
            }

        }

        public void OnExtendClick()
        {
            gameObject.SendMessageUpwards("OnExtendClicked", _employeeTeam);
        }
    }
}
