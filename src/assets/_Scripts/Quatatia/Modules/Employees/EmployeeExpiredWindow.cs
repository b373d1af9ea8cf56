/*
 * Shows the employee teams from the employee manager in a swipe list, ordered so that contracts
 * ending soonest come first. Each team can have its contract extended, or all expired teams can be
 * dismissed at once. Services are fetched in registerServices. Init builds the list provider once
 * and refills it on every call, and LateInit configures the hint. Extending goes through a popup
 * message on the bus. Closing through ExpireRemainingEmployeesAndClose fires every team whose
 * contract is past, runs the finish callback, then closes the window.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeExpiredWindow : BaseWindow
    {
        public Text Title;
        public Text Content;
        public SwipeListConfig EmployeeList;
        public HintViewModel Hint;

        /// <summary>
        /// Created on the first Init and reused on later ones; its two delegates bind and unbind
        /// one visible list row per team.
        /// </summary>
        SwipeListContentProvider<EmployeeTeamViewModel, VOEmployeeTeam> _employeeContentProvider;
        IEmployeeManager _employeeManager;
        IInstanceManager _instanceManager;
        protected WindowDelegate _onFinished;

        public EmployeeExpiredWindow()
        {
        }

        public override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void Init()
        {
            base.Init();
            
            if (_employeeContentProvider == null)
            {
                _employeeContentProvider =
                    new SwipeListContentProvider<EmployeeTeamViewModel, VOEmployeeTeam>(EmployeeList)
                    {
                        UpdateDelegate = UpdateEmployee,
                        ResetDelegate = ResetEmployee
                    };
            }

            // Refilled on each Init so the list reflects the current teams, with the
            // soonest-ending contracts at the top. This needs _employeeManager, which is only set
            // in registerServices.
            _employeeContentProvider.UpdateData(
                _employeeManager.EmployeeTeams.OrderBy(e => e.ContractTime.DateTime));

            EmployeeList.UpdateDataProvider(_employeeContentProvider);
        }

        protected override void LateInit()
        {
            base.LateInit();
            // The same string is the hint's identifier and its localization key, and Refresh
            // applies the new config.
            Hint.Config = new HintConfig("employee_expired_window_hint", Loca.Get("employee_expired_window_hint"));
            Hint.Refresh();
        }


        /// <summary>
        /// Clears the row's binding when the list recycles it, so a reused row keeps no stale team.
        /// </summary>
        void ResetEmployee(EmployeeTeamViewModel comp, int index)
        {
            comp.EmployeeTeam = null;
        }

        void UpdateEmployee(EmployeeTeamViewModel comp, VOEmployeeTeam data, int index)
        {
            comp.EmployeeTeam = data;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            _instanceManager = _serviceLocator.GetService<IInstanceManager>();
        }

        /// <summary>
        /// The popup gets the team's template, looked up by EmployeesTeamId, and its slot from the
        /// manager. It is published with an empty button array and with ExtendContract set.
        /// </summary>
        public void OnExtendClicked(VOEmployeeTeam employeeTeam)
        {
            var notificationData = new ChooseContractNotificationData()
            {
                Title = Loca.Get("popup_extend_contract_title"),
                Content = Loca.Get("popup_extend_contract_content"),
                EmployeeTeamTemplate =
                    _employeeManager.TeamTemplates.GetTemplate(employeeTeam.EmployeesTeamId),
                EmployeeSlot = _employeeManager.GetSlotForEmployee(employeeTeam),
                ExtendContract = true
            };
            
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChooseContractNotification), new NotificationButton[0], notificationData)));
        }

        public void ExpireRemainingEmployeesAndClose()
        {
            // ToList copies the expired teams first, so the loop does not enumerate EmployeeTeams
            // lazily while fire commands run. Teams whose contract is not yet past are left alone.
            foreach (var employee in _employeeManager.EmployeeTeams.Where(e => e.ContractTime.isPast()).ToList())
            {
                var fireCommand = new FireEmployeeCommand(employee);
                fireCommand.Execute();
            }

            // The finish callback runs, when set, before the window closes.
            if (_onFinished != null) _onFinished(this);
            OnCloseClicked();
        }
    }
}
