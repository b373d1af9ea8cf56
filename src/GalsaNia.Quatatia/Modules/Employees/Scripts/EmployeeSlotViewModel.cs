/*
 * Drives one employee slot in a building panel. It shows whether the slot is locked, free or
 * occupied, the unlock price, the action buttons, the team icon and a contract countdown. Setting
 * either Data or BuildingData calls Refresh, which hides the slot until both are set and then
 * re-reads the slot template and current team before updating the widgets. OnClick takes one
 * action, chosen from the unlock state and the team: extend, rehire, assign an enclosure, hire or
 * buy the slot. Popups are opened by publishing ShowPopupMessage; hiring chains
 * ChooseEmployeeNotification into ChooseContractNotification.
 */
using System;
using System.Linq;
using Assets.Quatatia.Modules.Employees;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using UnityEngine.UI;

using CallbackId = System.Int32;
using GalsaNia.Quatatia;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {
    public class EmployeeSlotViewModel : ViewModelBehavior {

        private BuildingDataProvider _buildingData;
        private VOEmployeeSlot _data;
        public PriceDisplayConfig PriceDisplay;

        public GameObject LockedIcon;
        public GameObject UnlockedLockedIcon;
        public Text LockedLevelLabel;
        public Text ExpirationTimeLabel;
        public GameObject Occupied;
        public GameObject Free;
        public GameObject Locked;
        public GameObject ExtendContractButton;
        public GameObject AssignEnclosureButton;
        public GameObject FireEmployeeButton;
        public GameObject RehireEmployeeButton;
        public Image Icon;

        
        private IUserLevelProvider _userLevel;
        /// <summary>
        /// The building's slot template whose SlotId equals _data.TemplateId, looked up again on
        /// each Refresh. It supplies MinLevel for the lock label and the price.
        /// </summary>
        private VOEmployeeSlotTemplate _template;
        private IGameConstants _gameConstants;
        private IEmployeeManager _employeeManager;
        private IInstanceManager _instanceManager;
        /// <summary>
        /// The team currently in the slot, re-read on each Refresh; null means the slot is empty.
        /// </summary>
        private VOEmployeeTeam _employeeTeam;
        /// <summary>
        /// Cached by Refresh when the icon is shown and by OnFireClick for the confirmation icon.
        /// </summary>
        private VOEmployeeTeamTemplate _employeeTeamTemplate;
        
        
        public BuildingDataProvider BuildingData {
            get { return _buildingData; }
            set{
                _buildingData = value;
                Refresh();
            }
        }

        public VOEmployeeSlot Data {
            get { return _data; }
            set {
                _data = value;
                Refresh();
            }
        }
        
        #region Initialization
        protected override void registerServices() {
            base.registerServices();
            _userLevel = _serviceLocator.GetService<IUserLevelProvider>();
            _gameConstants = _serviceLocator.GetService<IGameConstants>();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            _instanceManager = _serviceLocator.GetService<IInstanceManager>();
        }

        

        #endregion
        /// <summary>
        /// Exactly one of Occupied, Free and Locked is left active. On a locked slot the level
        /// label shows while the player is below MinLevel. For example, with MinLevel 12 and level
        /// 10 the difference is 2, so the label reads 12. At level 12 or above UnlockedLockedIcon
        /// shows instead.
        /// </summary>
        private void SetState() {
            if (!_data.Unlocked) {
                Occupied.SetActive(false);
                Free.SetActive(false);
                Locked.SetActive(true);
                
                // Only LockedIcon is null-checked, so LockedLevelLabel and UnlockedLockedIcon must
                // be assigned whenever it is.
                if (LockedIcon != null) {
                    bool showLevelLabel = _template.MinLevel - _userLevel.Level.Level > 0;
                    LockedLevelLabel.gameObject.SetActive(showLevelLabel);
                    LockedIcon.SetActive(showLevelLabel);
                    UnlockedLockedIcon.SetActive(!showLevelLabel);
                    LockedLevelLabel.text = _template.MinLevel.ToString();
                }
                
            }
            else {
                if (_employeeTeam == null) {
                    Occupied.SetActive(false);
                    Free.SetActive(true);
                    Locked.SetActive(false);
                }
                else {
                    Occupied.SetActive(true);
                    Free.SetActive(false);
                    Locked.SetActive(false);
                }
            }
            
        }

        public void Refresh() {

            // The slot stays hidden until both inputs exist, so setting them in either order
            // works.
            if (_data == null || _buildingData == null) {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // Both lookups must run before SetState, which reads _template and _employeeTeam.
            _template = _buildingData.Template.EmployeeSlots.FirstOrDefault((each) => each.SlotId == _data.TemplateId);
            _employeeTeam = _employeeManager.GetEmployeeTeamForSlot(_data);
            
            SetState();

            if (PriceDisplay != null) {
                // The price is shown and recomputed only while the slot is locked, so it follows
                // the player's current level.
                PriceDisplay.gameObject.SetActive(!_data.Unlocked);
                if (!_data.Unlocked) {
                    PriceDisplay.Price = GetUnlockPrice();            
                }
                
            }

            // Computed once here and shared by the extend and assign buttons, which therefore
            // never show together.
            bool isZookeeperNotInsideEnlosure = IsZookeeperNotInsideEnlosure();
            
            if (ExtendContractButton != null) {
                // Extend shows for an active team with no unassigned zookeeper. Rehire shows for
                // an expired team, fire for any team, and assign whenever a zookeeper lacks an
                // enclosure, even on an expired team.
                ExtendContractButton.gameObject.SetActive(_employeeTeam != null && !_employeeTeam.Expired && !isZookeeperNotInsideEnlosure);
            }
            
            if (RehireEmployeeButton != null) {
                RehireEmployeeButton.gameObject.SetActive(_employeeTeam != null && _employeeTeam.Expired);
            }
            
            if (FireEmployeeButton != null) {
                FireEmployeeButton.gameObject.SetActive(_employeeTeam != null);
            }
            
            if (AssignEnclosureButton != null) {
                AssignEnclosureButton.gameObject.SetActive(_employeeTeam != null && isZookeeperNotInsideEnlosure);
            }
            
            if (Icon != null) {
                Icon.gameObject.SetActive(_employeeTeam != null);
                if (_employeeTeam != null) {
                    _employeeTeamTemplate = _employeeManager.TeamTemplates.GetTemplate((string)_employeeTeam.EmployeesTeamId);
                    // Icon names follow the template's Icon value plus the suffix _medium.
                    Icon.sprite = IconUtils.GetIcon(_employeeTeamTemplate.Icon + "_medium");
                }
            }

            if (ExpirationTimeLabel != null) {
                if (_employeeTeam != null) {
                    // The timer runs only while the slot holds a team. The label is also refreshed
                    // right away so it does not wait for the first tick.
                    StartTimer(1);
                }
                else {
                    StopTimer();
                }
                ExpirationTimeLabel.gameObject.SetActive(_employeeTeam != null);
                RefreshTimeLabel();
            }
            
            
        }

        /// <summary>
        /// True when the slot has a team and some employee has no EnclosureId and matches a
        /// template of type Zookeeper. Other employee types without an enclosure do not count.
        /// </summary>
        private bool IsZookeeperNotInsideEnlosure() {
            return _employeeTeam != null && _employeeTeam.Employees.Any(employee =>
                       employee.EnclosureId == null && _employeeManager.GetTemplates()
                           .Any(template =>
                               template.Id == employee.TemplateId && template.EmployeeType == EmployeeType.Zookeeper));
        }

        protected override void OnTimerTick() {
            base.OnTimerTick();
            RefreshTimeLabel();
        }

        private void RefreshTimeLabel() {
            // Nothing is updated while the label is hidden in the hierarchy, so ticks on an empty
            // slot do no work.
            if (ExpirationTimeLabel.gameObject.activeInHierarchy && _employeeTeam != null)
            {

                // At exactly zero remaining seconds the label already shows the expired text.
                if (_employeeTeam.ContractTime.GetRemainingSeconds() > 0)
                {
                        ExpirationTimeLabel.text = DateUtils.timeSpanString(_employeeTeam.ContractTime.GetRemainingSeconds(), false);
                }
                else
                {
                    ExpirationTimeLabel.text = Loca.Get("employee_expired");
                }
            }
        }

        /// <summary>
        /// Unlock price is base cost + factor × max(0, MinLevel − level), in premium currency. For
        /// example, with MinLevel 15 at level 12 it is base + 3 × factor, and from level 15 upward
        /// it is the base cost alone.
        /// </summary>
        private VOPrice GetUnlockPrice() {

            int levelDiffence = (_template.MinLevel - _userLevel.Level.Level) <= 0 ? 0 : (_template.MinLevel - _userLevel.Level.Level);
            VOPrice price = new VOPrice(
                (uint) (_gameConstants.GetNumber("employee_slot_base_cost") + _gameConstants.GetNumber("employee_slot_level_difference_factor") * levelDiffence),
                Currency.Premium);
            return price;
        }

        /// <summary>
        /// Reuses the contract popup with ExtendContract true, using the team found by the last
        /// Refresh.
        /// </summary>
        public void OnExtendContractClicked() {
            ChooseContractNotificationData data = new ChooseContractNotificationData() {
                Title = Loca.Get("popup_extend_contract_title"),
                Content = Loca.Get("popup_extend_contract_content"),
                EmployeeTeamTemplate = _employeeManager.TeamTemplates.GetTemplate(_employeeTeam.EmployeesTeamId),
                EmployeeSlot = _data,
                ExtendContract = true
            };
            
            _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof(ChooseContractNotification), new NotificationButton[] { },
                    data)));
        }

        public void OnAssignEnclosureClicked() {
            // This takes the first employee without an enclosure of any type, although the button
            // appears only for an unassigned zookeeper.
            VOEmployee firstUnassignedEmployee = _employeeTeam.Employees.FirstOrDefault(e => e.EnclosureId == null);

            if (firstUnassignedEmployee == null) {
                return;
            }

            IInputManager inputManager = ServiceLocator.Instance.GetService<IInputManager>();
            // Any overlay input mode is ended before move mode starts on the matching employee
            // entity in the current instance.
            inputManager.StopInputMode(InputModeStop.Overlay);
            inputManager.StartInputMode(new MoveEntityInputMode(
                _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES)
                .FirstOrDefault(e => e.GetModule<EmployeeDataProvider>().Data.Id == firstUnassignedEmployee.Id), true, false, 1, true, true));
            
            // Asks a parent component, by method name, to close the panel so the player can place
            // the employee.
            SendMessageUpwards("OnCloseClicked");
        }

        /// <summary>
        /// The template is fetched first for the confirmation icon. On confirm, each employee
        /// placed in an enclosure is dismissed from the matching enclosure in the main instance,
        /// then the team is fired and the slot refreshed.
        /// </summary>
        public void OnFireClick(){
            FireEmployeeCommand cmd = new FireEmployeeCommand(_employeeTeam);
            _employeeTeamTemplate = _employeeManager.TeamTemplates.GetTemplate((string)_employeeTeam.EmployeesTeamId);
            cmd.ShowConfirmationPopup(Loca.Get("fire_employee_title"), Loca.Get("fire_employee_text"), (_) => {
                foreach (var zookeeper in _employeeTeam.Employees) {
                    if (zookeeper.EnclosureId != null) {
                        GameEntity enclosure = _instanceManager.Main.EntityManager
                            .GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES)
                            .First((e => e.GetModule<ParkObjectDataProvider>().Id == zookeeper.EnclosureId));
                        DismissEnclosureCommand dismissEnclosureCommand = new DismissEnclosureCommand(_employeeManager.GetEmployeeEntity(zookeeper.Id), enclosure);
                        dismissEnclosureCommand.Execute();
                    }
                }
                cmd.Execute();
                Refresh();
            }, _employeeTeamTemplate.Icon + "_medium", null, "alert_button_yes");
        }

        /// <summary>
        /// Same popup as extend but as a new hire, so warehouse products and new-hire discounts
        /// apply and confirming publishes HireEmployeeMessage.
        /// </summary>
        public void OnRehireClick() {
            ChooseContractNotificationData data = new ChooseContractNotificationData() {
                Title = Loca.Get("popup_choose_contract_title"),
                Content = Loca.Get("popup_choose_contract_content"),
                EmployeeTeamTemplate = _employeeManager.TeamTemplates.GetTemplate(_employeeTeam.EmployeesTeamId),
                EmployeeSlot = _data,
                ExtendContract = false
            };
            
            _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof(ChooseContractNotification), new NotificationButton[] { },
                    data)));
        }

        /// <summary>
        /// Starts the hire chain: pick a team here, then a contract in the next popup, both for
        /// this slot.
        /// </summary>
        public void OnHireClicked() {
            ChooseEmployeeNotificationData data = new ChooseEmployeeNotificationData() {
                Title = Loca.Get("popup_choose_employee_title"),
                Content = Loca.Get("popup_choose_employee_content"),
                EmployeeSlot = _data
            };
            
            _bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof(ChooseEmployeeNotification), new NotificationButton[] { },
                    data)));
        }

        /// <summary>
        /// The branches mirror Refresh's button rules. A team id with no loaded team, or a locked
        /// slot that has a team id, does nothing.
        /// </summary>
        public void OnClick() {
            if (_data.Unlocked && _data.EmployeeTeamId != null) {
                bool isZookeeperNotInsideEnlosure = IsZookeeperNotInsideEnlosure();
                
                if (_employeeTeam != null && !_employeeTeam.Expired && !isZookeeperNotInsideEnlosure) {
                    OnExtendContractClicked();
                }
                else if (_employeeTeam != null && _employeeTeam.Expired) {
                    OnRehireClick();
                }
                else if (_employeeTeam != null ) {
                    if (isZookeeperNotInsideEnlosure) {
                        OnAssignEnclosureClicked();
                    }
                }
            }
            else if(_data.Unlocked && _data.EmployeeTeamId == null){
                OnHireClicked();
            }
            else if (!_data.Unlocked && _data.EmployeeTeamId == null) {
                // The price is computed at click time; it appears in the confirmation and goes
                // with the request. Only after the player confirms is the request executed through
                // the payment manager and the slot refreshed.
                VOPrice price = GetUnlockPrice();
                BuyEmployeeSlotRequest request = new BuyEmployeeSlotRequest(_buildingData.Data, _data, price);
                
                request.ShowConfirmationPopup(Loca.Get("buy_employee_slot_title"), 
                    Loca.Get("buy_employee_slot_text"),
                    ok => {
                        _serviceLocator.GetService<IPaymentManager>().ExecuteRequest(request);
                        Refresh();
                    },
                    price.Currency == 0 ? "icon_currency_default" : "icon_currency_premium", null, "alert_button_yes");
                
            }

            

        }
    }
}
