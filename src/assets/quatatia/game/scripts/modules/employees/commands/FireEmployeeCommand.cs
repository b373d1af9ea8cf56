/*
 * Dismisses an employee team through the employee manager and publishes an employees-changed
 * message, sending the team's instance id with the command. ShowConfirmationPopup is separate from
 * execution: it only builds a popup notification config from its arguments and publishes it. What
 * happens on confirm is left to the OnConfirmed callback the caller passes in.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class FireEmployeeCommand : AbstractCommand
    {
        private VOEmployeeTeam _employeeTeam;
        private IEmployeeManager _employeeManager;

        public FireEmployeeCommand(VOEmployeeTeam employeeTeam)
        {
            _employeeTeam = employeeTeam;
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
        }

        public override string CommandName
        {
            get
            {
                return "fireEmployee";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _employeeTeam.Id);
        }

        protected override void ExecuteCommand()
        {
            _employeeManager.RemoveEmployee(_employeeTeam);
            _messageBus.Publish(new EmployeesChangedMessage(this));
        }

        /// <summary>
        /// By default the popup has no icon and no close callback, and uses "alert_button_yes" as
        /// its confirmation text.
        /// </summary>
        public void ShowConfirmationPopup(string title, string content, NotificationButton.NotificationDelegate OnConfirmed, string icon = null, NotificationButton.NotificationDelegate OnClose = null, string confirmationText = "alert_button_yes")
        {
            NotificationConfig notificationConfig = NotificationConfigBuilder.CreatePopupNotificationConfig(title, content, OnConfirmed, null, icon, OnClose, confirmationText);
            _messageBus.Publish(new ShowPopupMessage(this, notificationConfig));
        }
    }
}
