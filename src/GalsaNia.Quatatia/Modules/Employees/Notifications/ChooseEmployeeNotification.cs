/*
 * Shows a swipe list of every team template known to the employee manager, for one slot the player
 * wants to fill. ProcessData stores the slot. Init builds the list provider once and refills it
 * with the templates on each call. A cell click reaches OnEmployeeTeamTemplateClicked by message
 * name from EmployeeTeamTemplateViewModel. That handler closes this popup and opens
 * ChooseContractNotification as a new hire for the same slot and the picked template.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Notifications {
    /// <summary>
    /// Apart from title and content it carries only the target slot, and it asks for the overlay
    /// window mode.
    /// </summary>
    public class ChooseEmployeeNotificationData : BaseNotificationData {
        public override PopupPriority Priority {
            get{ return PopupPriority.PRIORITY_NORMAL; }
        }
        public VOEmployeeSlot EmployeeSlot { get; set; }

        public override WindowMode WindowMode {
            get { return WindowMode.ShowOverlay; 
            }
        }
    }

    public class ChooseEmployeeNotification : AbstractNotification<ChooseEmployeeNotificationData> {

        public Text Title;
        public Text Content;
        public SwipeListConfig EmployeeTemplateList;
        private SwipeListContentProvider<EmployeeTeamTemplateViewModel, VOEmployeeTeamTemplate> _employeeTemplateContentProvider;

        private IEmployeeManager _employeeManager;
        private VOEmployeeSlot _slot;

        protected override void ProcessData(ChooseEmployeeNotificationData data) {
            Title.text = data.Title;
            Content.text = data.Content;
            _slot = data.EmployeeSlot;

        }

        /// <summary>
        /// The index is ignored; each cell simply shows the template it is given.
        /// </summary>
        private void UpdateEmployeeSlot(EmployeeTeamTemplateViewModel comp, VOEmployeeTeamTemplate data, int index) {
            comp.Template = data; 
        }
        /// <summary>
        /// A null template makes EmployeeTeamTemplateViewModel hide the recycled cell.
        /// </summary>
        private void ResetEmployeeSlot(EmployeeTeamTemplateViewModel comp, int index) {
            comp.Template = null;
        }

        protected override void registerServices() {
            base.registerServices();
        }

        protected override void Init() {
            base.Init();

            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();

            // A snapshot of the templates at Init time; later changes appear only on the next
            // Init.
            List<VOEmployeeTeamTemplate> items = _employeeManager.TeamTemplates.GetTemplates().ToList();

            //Content List
            if (_employeeTemplateContentProvider == null) {
                _employeeTemplateContentProvider =
                    new SwipeListContentProvider<EmployeeTeamTemplateViewModel, VOEmployeeTeamTemplate>(EmployeeTemplateList) {
                        UpdateDelegate = UpdateEmployeeSlot,
                        ResetDelegate = ResetEmployeeSlot
                    };
            }

            _employeeTemplateContentProvider.UpdateData(items);
            // The provider is handed to the list after it holds data, so the list builds its cells
            // from the filled provider.
            EmployeeTemplateList.UpdateDataProvider(_employeeTemplateContentProvider);


        }

        protected override void LateInit() {
            base.LateInit();
        }
        
        /// <summary>
        /// Invoked by name from EmployeeTeamTemplateViewModel.OnClick through SendMessageUpwards,
        /// so renaming it breaks the click without any compile error.
        /// </summary>
        public void OnEmployeeTeamTemplateClicked(VOEmployeeTeamTemplate template) {
            
            Close();

            // ExtendContract false makes the contract popup offer the team's warehouse products
            // and use the new-hire discounts.
            ChooseContractNotificationData data = new ChooseContractNotificationData() {
                Title = Loca.Get("popup_choose_contract_title"),
                Content = Loca.Get("popup_choose_contract_content"),
                EmployeeTeamTemplate = template,
                EmployeeSlot = _slot,
                ExtendContract = false
            };
            
            _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof(ChooseContractNotification), new NotificationButton[] { },
                    data)));

        }
       
    }
}
