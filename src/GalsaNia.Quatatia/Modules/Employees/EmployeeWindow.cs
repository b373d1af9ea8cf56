/*
 * Lists the employee building's slots in a swipe list and reacts to hiring. Init reads the slots
 * from the manager's employee building, builds the content provider once and reuses it when the
 * window is shown again, then subscribes to change and hire messages. When opened with an action,
 * it offers a contract popup for the first empty unlocked slot. A hired zookeeper closes the
 * window and is then either assigned to the action's enclosure or handed to move input so the
 * player places it.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees
{
    #region Windows

    /// <summary>
    /// Employee window.
    /// </summary>
    public class EmployeesWindow : BaseWindow<EmployeeWindowAction>
    {
        //===========================================================================
        public Text Title;
        public HintViewModel Hint;
        /// <summary>
        /// Holds the building data's own slot list; it is re-read after a hire, and
        /// OnEmployeesChanged pushes it into the list view.
        /// </summary>
        private List<VOEmployeeSlot> _slots;
        public SwipeListConfig EmployeeSlotConfig;
        private SwipeListContentProvider<EmployeeSlotViewModel, VOEmployeeSlot> _employeeSlotContentProvider;
        private IEmployeeManager _employeeManager;

	    /// <summary>
	    /// Registers the services.
	    /// </summary>
	    protected override void registerServices()
	    {
	        base.registerServices();
	        // Init uses the manager, so it is resolved here during service registration.
	        _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
	    }

	    /// <summary>
	    /// Late init this instance.
	    /// </summary>
	    protected override void LateInit()
	    {
	        base.LateInit();
	        Hint.Config = new HintConfig("employee_window_hint", Loca.Get("employee_window_hint"), null);
	        Hint.Refresh();
	    }

	    /// <summary>
	    /// Init this instance.
	    /// </summary>
	    protected override void Init()
	    {
	        base.Init();
	        // An employee building must exist when the window opens, or this lookup throws.
	        _slots = _employeeManager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots;
	        if (_employeeSlotContentProvider == null)
	        {
	            _employeeSlotContentProvider = new SwipeListContentProvider<EmployeeSlotViewModel, VOEmployeeSlot>(
	                EmployeeSlotConfig)
	            {
	                UpdateDelegate = UpdateEmployeeSlot,
	                ResetDelegate = ResetEmployeeSlot
	            };
	        }
	        _employeeSlotContentProvider.UpdateData(_slots);
	        EmployeeSlotConfig.UpdateDataProvider(_employeeSlotContentProvider);

            AddSubscribtionForCleanup(_bus.Subscribe<EmployeesChangedMessage>(OnEmployeesChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeHiredMessage>(OnEmployeeHired));
            // An action is only present when the window was opened for an enclosure, and only then
            // is the contract popup offered.
            if (_windowAction != null)
            {
                ShowContractNotificationForEmptySlot();
            }
        }

        private void ShowContractNotificationForEmptySlot()
        {
            var slot = _slots.FirstOrDefault(each => each.EmployeeTeamId == null && each.Unlocked);
            if (slot != null)
            {
                // Picks the team template that includes "employee_zookeeper"; it is null if the
                // templates lack one or are not loaded yet.
                var team = _employeeManager.TeamTemplates.GetTemplates().FirstOrDefault(each => each.Employees.Any(employee => employee.Value == "employee_zookeeper"));

                _bus.Publish(new ShowPopupMessage(this,
                    new NotificationConfig(typeof(ChooseContractNotification), new NotificationButton[0], new ChooseContractNotificationData()
                    {
                        Title = Loca.Get("popup_choose_contract_title"),
                        Content = Loca.Get("popup_choose_contract_content"),
                        EmployeeTeamTemplate = team,
                        EmployeeSlot = slot,
                        ExtendContract = false
                    })));
            }
        }

        private void UpdateEmployeeSlot(EmployeeSlotViewModel comp, VOEmployeeSlot data, int index)
        {
            comp.Data = data;
            // Each slot view gets the building's data provider, looked up again for every update.
            comp.BuildingData = _employeeManager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>();
        }

        private void ResetEmployeeSlot(EmployeeSlotViewModel comp, int index)
        {
            // A recycled view has its slot cleared so it shows no old data.
            comp.Data = null;
        }

        private void OnEmployeeHired(EmployeeHiredMessage msg)
        {
            // Only zookeepers close the window and start assignment or placement; for other
            // employees only the slot reference is refreshed.
            if (msg.EmployeeEntity.GetModule<ZookeeperModule>() != null)
            {
                OnCloseClicked();
                if(_windowAction != null)
                {
                    var assignCmd = new AssignEnlosureCommand(msg.EmployeeEntity, _windowAction.Enclosure);
                    assignCmd.Execute();
                }
                else
                {
                    var inputManager = _serviceLocator.GetService<IInputManager>();
                    inputManager.StopInputMode();
                    inputManager.StartInputMode(new MoveEntityInputMode(msg.EmployeeEntity, true, false));
                }
            }

            // The list view is not redrawn here; that waits for an EmployeesChangedMessage.
            _slots = _employeeManager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots;
	    }	    

        private void OnEmployeesChanged(EmployeesChangedMessage obj)
        {
            _employeeSlotContentProvider.UpdateData(_slots);
            EmployeeSlotConfig.UpdateDataProvider(_employeeSlotContentProvider);
        }
    }
    #endregion Windows
}
