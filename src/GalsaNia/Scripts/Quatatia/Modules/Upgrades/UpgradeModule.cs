/*
 * Runs the upgrade lifecycle of one park entity: it picks the next stage template, charges for
 * starting or speeding up an upgrade through the payment manager, and completes upgrades through
 * FinishUpgradeCommand. CurrentUpgrades is the shared state, and many members treat its first
 * unfinished entry as the running upgrade. UpdateSimulation polls that state on each call to
 * switch the render state and to show one of three pins. CommitPinAction, the context-menu buttons
 * and the popups route user actions back into StartUpgrade, AccelerateUpgrade or the finish
 * command. Push notifications are scheduled on start and cancelled on acceleration, keyed by the
 * owner's park-object id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades.Commands;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Validation;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
 
namespace GalsaNia.Quatatia.Modules.Upgrades {
    
    /// <summary>
    /// 
    /// Every Upgradable has the same set of upgrades, but different upgrade-descriptions for each type.
    /// This finishses upgrade logic only, but doesnt define which effect upgrade should have.
    /// 
    /// Components may extend Upgrade if they need different types of upgrades.
    /// </summary>
    public class UpgradeModule : IGameEntityModule, 
                                 ISimulationListener, 
                                 IPinActionHandler, 
                                 IEntityClickedModule, 
                                 IContextMenuProvider, 
                                 IContextMenuButtonProvider, 
                                 IGameEntityStateListener,
                                 IPushNotificationProvider,
                                 IVisualStateProvider {

        /// <summary>
        /// Supplies the stage number and the under-construction flag; CurrentStage reads
        /// UpgradeStage from it directly.
        /// </summary>
        public IUpgradable UpgradeTarget;

        public GameEntity Owner {
            get;
            set;
        }

        /// <summary>
        /// Returns the type of the UpgradeMaster (e.g. Storage or Construction).
        /// </summary>
        public string UpgradeTargetType { get; private set; }

        /// <summary>
        /// Searched in enumeration order, so if two templates share a stage, the first one wins in
        /// GetNextPossibleUpgrade.
        /// </summary>
        public IEnumerable<VOUpgradeTemplate> Templates { get; private set; }
        /// <summary>
        /// May be null. The constructor matches each entry to a template, and the first entry whose
        /// Finished flag is false counts as the running upgrade.
        /// </summary>
        public List<VOUpgrade> CurrentUpgrades { get; private set; }

        /// <summary>
        /// The object initializer runs after the constructor, so the PinBaseType set here replaces
        /// the StandardPin argument; the same holds for the two configs below. CommitPinAction
        /// tells the three pins apart by PinType.
        /// </summary>
        protected readonly PinConfig _pinConfigUpgradeAvailable = new PinConfig("availableUpgrade", PinBaseType.StandardPin, float.PositiveInfinity) {
            IconName = "icon_level_aufstieg",
            PinBaseType = PinBaseType.OrangePin,
            Depth = -1
        };

        protected readonly PinConfig _pinConfigFinishUpgrade = new PinConfig("finishUpgrade", PinBaseType.StandardPin, float.PositiveInfinity) {
            IconName = "icon_bestaetigen",
            PinBaseType = PinBaseType.GreenPin,
            Sorting = PinSorting.High,
            Depth = 1
        };

        /// <summary>
        /// Its Data is overwritten with the completion time on each UpdateSimulation call while the
        /// upgrade runs.
        /// </summary>
        protected readonly PinConfig _pinConfigAccelerateUpgrade = new PinConfig("accelerateUpgrade", PinBaseType.StandardPin, float.PositiveInfinity) {
            IconName = "icon_fast_forward",
            PinBaseType = PinBaseType.AccelerationPin,
            Sorting = PinSorting.High,
            Depth = -1
        };

        /// <summary>
		/// The Message Bus
		/// </summary> 
		protected IMessageBus _messageBus;

        private IPaymentManager _paymentManager;
        private IUserLevelProvider _userLevel;
        /// <summary>
        /// Last state reported through OnEntityStateChanged. While it is TRANSPARENT, the available
        /// pin is hidden and the render state is not reset.
        /// </summary>
        private GameEntityState _currentState;
        /// <summary>
        /// Gates the upgrade-available pin. It is cleared when the player declines the confirm
        /// popup and set again after an upgrade is finished through its pin.
        /// </summary>
        private bool _showUpgradePin;
        private ISettingsManager _settings;
        private IConstructionManager _construction;
        private IPushNotificationsManager _pnManager;

        public UpgradeModule(
            string upgradeType, IEnumerable<VOUpgradeTemplate> upgradeTemplates, List<VOUpgrade> upgrades, IUpgradable upgradable, IMessageBus messageBus, 
            IPaymentManager paymentManager, IUserLevelProvider userLevel, bool showUpgradePin, ISettingsManager settings, IConstructionManager construction,
            IPushNotificationsManager pushNotificationsManager
            ) {

            UpgradeTargetType = upgradeType;
            Templates = upgradeTemplates;
            CurrentUpgrades = upgrades;
            UpgradeTarget = upgradable;
            _messageBus = messageBus;
            _userLevel = userLevel;
            _currentState = GameEntityState.EXISTING;
            _showUpgradePin = showUpgradePin;
            _settings = settings;
            _construction = construction;
            _pnManager = pushNotificationsManager;

            _paymentManager = paymentManager;

            // Must run after Templates and CurrentUpgrades are assigned, because it resolves each
            // saved upgrade against the templates.
            SetUpgradeTemplates();
        }
        
        private void SetUpgradeTemplates() {
            if(CurrentUpgrades != null) {
                foreach(VOUpgrade upgrade in CurrentUpgrades) {
                    // First throws InvalidOperationException when no template has the saved
                    // UpgradeId, so a save that names an unknown upgrade makes construction fail.
                    upgrade.Template = Templates.First(template => template.Id == upgrade.UpgradeId);
                }
            }
        }
        
        public void StartUpgrade(VOUpgradeTemplate upgradeTemplate) {
            StartUpgradeRequest request = new StartUpgradeRequest(this, upgradeTemplate);
            // The payment manager decides whether the request goes through; nothing below runs if
            // it returns false.
            if (_paymentManager.ExecuteRequest(request)) {
                _messageBus.Publish(new UpgradeChangedMessage(this, Owner));

                if (_settings.Settings.NotificationUpgradeFinishedEnabled)
                {
                    // CompletionTime is dereferenced below, so this step needs GetCurrentUpgrade
                    // to find an unfinished upgrade with a completion time once the request has
                    // run.
                    IProductTemplate productTemplate = _construction.GetPlanForObject(Owner.GetModule<ParkObjectDataProvider>().Template.Id).ProductTemplate;
                    // Keyed by notification type and the owner's park-object id, the same pair
                    // CancelNotifications uses to withdraw it.
                    _pnManager.SendNotification(
                        PushNotificationType.UpgradeFinished,
                        Loca.Get("push_notification_upgrade_finished_title"),
                        Loca.Get("push_notification_upgrade_finished_content", "buildingName", ProductUtils.GetTranslation(productTemplate.Id)),
                        CompletionTime.DateTime,
                        Owner.GetModule<ParkObjectDataProvider>().Id,
                        String.Empty);
                }
            }
        }
        
        public void AccelerateUpgrade() {
            // The price is this base price multiplied by the remaining time in whole hours,
            // rounded up.
            IPrice basePrice = _paymentManager.GetBuyOption("finish_upgrade_base");
            // Without a completion time, the full template duration in seconds is used; otherwise
            // the remaining seconds, clamped at zero. For example, 5400 seconds gives 1.5, rounded
            // up to 2 hours, while 100 remaining seconds still gives 1 hour.
            uint hours = CompletionTime == null ? (uint) Math.Ceiling((double) GetCurrentUpgrade().Template.UpgradeDuration / 60 / 60) :(uint) Math.Ceiling(Math.Max(0, CompletionTime.GetRemainingSeconds()) / 60.0/ 60);

            // Since hours is unsigned, this only catches zero, which happens once the time is up
            // or for a zero duration; then no popup is shown.
            if (hours <= 0) {
                return;
            }

            VOPrice price = new VOPrice {
                Currency = basePrice.Currency,
                Amount = basePrice.Amount * hours
            };

            AccelerateUpgradeRequest request = new AccelerateUpgradeRequest(price, this);
            
            // Payment happens only after the player confirms the popup, and the delegate runs the
            // whole finish sequence.
            request.ShowConfirmationPopup(
                Loca.Get("popup_accelerate_title"), 
                Loca.Get("popup_accelerate_upgrade_content"),
                delegate {
                    if (_paymentManager.ExecuteRequest(request)) {
                        _messageBus.Publish(new UpgradeChangedMessage(this, Owner));

                        Owner.GetModule<PinModule>().HidePin(_pinConfigAccelerateUpgrade);
                        // The upgrade is finished immediately instead of waiting for the finish
                        // pin. The scheduled push notification is then cancelled, since its
                        // upgrade is already done.
                        FinishUpgradeCommand finishUpgrade = new FinishUpgradeCommand(this, GetCurrentUpgrade());
                        finishUpgrade.Execute();
                        CancelNotifications();

                        // Raising OnStateChanged lets subscribers query HasVisualState again
                        // against the new stage.
                        if (OnStateChanged != null) {
                            OnStateChanged();
                        }
                    }
                }, 
                "icon_fast_forward",
                null,
                "alert_button_yes");
        }

        public int CurrentStage { get { return UpgradeTarget.UpgradeStage; } }
        /// <summary>
        /// Writes only when the value differs, so calling it on every simulation update does not
        /// reassign the renderer state.
        /// </summary>
        private void SetRenderState(string state) {
            if (state != Owner.Renderer.State) {
                Owner.Renderer.State = state;
            }
        }
        /// <summary>
        /// Null when no upgrade is running or the running one has no completion time.
        /// </summary>
        public EpochTime CompletionTime {
            get { 
                VOUpgrade currentUpgrade = GetCurrentUpgrade();
                return currentUpgrade == null ? null : currentUpgrade.CompletionTime; 
            }
        }
        public bool IsUpgrading() {
            return GetCurrentUpgrade() != null;
        }

        /// <summary>
        /// Return current upgrade, the first one that is not finished.
        /// May returns null.
        /// </summary>
        /// <returns>The current upgrade.</returns>
        public VOUpgrade GetCurrentUpgrade() {
            if(CurrentUpgrades != null) {
                for(int i = 0; i < CurrentUpgrades.Count; i ++) {
                    VOUpgrade upgrade = CurrentUpgrades[i];
                    if(upgrade.Finished == false) {
                        return upgrade;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Return next possible upgrade, or null when no upgrade is left.
        /// </summary>
        /// <returns>The next possible upgrade.</returns>
        public VOUpgradeTemplate GetNextPossibleUpgrade() {
            // Returns a template only when no upgrade is running. The match is the first template
            // whose Stage is one above the target's stage; at stage 2, for example, it looks for
            // Stage 3.
            if(GetCurrentUpgrade() == null) {
                foreach (VOUpgradeTemplate template in Templates) {
                    if (template.Stage == CurrentStage + 1) {
                        return template;
                    }
                }
            }
            return null;
        }
        
        public bool AvoidContextMenuWhenHandled {
            get {
                VOUpgrade currentUpgrade = GetCurrentUpgrade();
                // True when nothing is running or when the running upgrade's time is up.
                return currentUpgrade == null || (currentUpgrade.CompletionTime != null && currentUpgrade.CompletionTime.GetRemainingSeconds() <= 0);
            }
        }

        public Type ContextMenu { 
            get {
                return typeof(UpgradeContextMenu);
            }
        }

        public void AdvanceSimulation(Park.Simulation.ParkState state) {
        }
        public void UpdateSimulation() {
            VOUpgrade upgrade = GetCurrentUpgrade();
            if (upgrade != null) {
                 // While an unfinished upgrade exists, the render state stays "upgrading", even
                 // after its time has passed.
                 SetRenderState("upgrading");
                // Once the time is up, the accelerate pin is swapped for the finish pin. Before
                // that, the accelerate pin is shown with the completion time as its data.
                if(upgrade.CompletionTime != null && upgrade.CompletionTime.GetRemainingSeconds() <= 0) {
                    Owner.GetModule<PinModule>().HidePin(_pinConfigUpgradeAvailable);
                    Owner.GetModule<PinModule>().HidePin(_pinConfigAccelerateUpgrade);
                    Owner.GetModule<PinModule>().ShowPin(_pinConfigFinishUpgrade);
                } else {
                    Owner.GetModule<PinModule>().HidePin(_pinConfigUpgradeAvailable);
                    _pinConfigAccelerateUpgrade.Data = CompletionTime;
                    Owner.GetModule<PinModule>().ShowPin(_pinConfigAccelerateUpgrade);
                }
                
            } else {
                // The available pin is only touched when it is enabled, the player's level permits
                // the next stage and that stage exists; otherwise it keeps its current visibility.
                if (_showUpgradePin && NextUpgradeAllowed() && GetNextPossibleUpgrade() != null) {
                
                    // Hidden instead of shown while the target is under construction or drawn
                    // transparent.
                    if (UpgradeTarget.UnderConstruction || _currentState == GameEntityState.TRANSPARENT) {
                        Owner.GetModule<PinModule>().HidePin(_pinConfigUpgradeAvailable);
                    } else {
                        Owner.GetModule<PinModule>().ShowPin(_pinConfigUpgradeAvailable);
                    }
                }

                // Resets the render state to null, dropping the "upgrading" state, but leaves it
                // unchanged while under construction or transparent.
                if (UpgradeTarget.UnderConstruction == false && _currentState != GameEntityState.TRANSPARENT) {
                    SetRenderState(null);
                }
            }
        }

        /// <summary>
        /// Pins are matched by PinType, not by object reference.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig) {
            
            if (pinConfig.PinType == _pinConfigFinishUpgrade.PinType) {
                Owner.GetModule<PinModule>().HidePin(_pinConfigFinishUpgrade);
                FinishUpgradeCommand finishUpgrade = new FinishUpgradeCommand(this, GetCurrentUpgrade());
                finishUpgrade.Execute();
                // Re-enables the available pin, which a declined confirm popup may have switched
                // off, so the next stage can be offered again.
                _showUpgradePin = true;

                if (OnStateChanged != null) {
                    OnStateChanged();
                }
            } else if (pinConfig.PinType == _pinConfigAccelerateUpgrade.PinType) {
                // The pin is hidden before the confirmation popup. If the player does not confirm,
                // the next UpdateSimulation call shows it again while the upgrade is still
                // running.
                Owner.GetModule<PinModule>().HidePin(_pinConfigAccelerateUpgrade);
                AccelerateUpgrade();
            } else if (pinConfig.PinType == _pinConfigUpgradeAvailable.PinType) {
                Owner.GetModule<PinModule>().HidePin(_pinConfigUpgradeAvailable);
                ShowUpgradePopup();
            }
        }

        public bool EntityClicked(bool ownPark) {
            // Returns true only when the click is not in the player's own park.
            return !ownPark;
        }

        /// <summary>
        /// This is an iterator, so its conditions are evaluated when the caller enumerates, not
        /// when the method is called. Nothing is yielded while the target is under construction.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig() {
            if(UpgradeTarget.UnderConstruction == false) {
                if (GetCurrentUpgrade() != null) {
                    // Accelerate button: MaxAmount is the full duration, and RemainingSeconds
                    // falls back to that duration when no completion time exists.
                    yield return new ContextMenuButtonConfig {
                        Icon = "icon_fast_forward",
                        ToolTip = Loca.Get("tooltip_accelerate"),
                        CloseOnClick = true,
                        ClickDelegate = ContextMenuButtonClicked,
                        MaxAmount = GetCurrentUpgrade().Template.UpgradeDuration,
                        RemainingSeconds = CompletionTime == null ? GetCurrentUpgrade().Template.UpgradeDuration : CompletionTime.GetRemainingSeconds()
                    };
                } else {
                    // Counts the templates the player's level unlocks, not stage numbers. With
                    // minimum levels 1, 5 and 10 and player level 6, this is 2.
                    int maxUpgrades = MaxPossibleUpgradeStage();
                    // When the stage equals the unlocked count, the normal button is used too. Its
                    // click goes through ShowUpgradePopup, which picks between the max-reached,
                    // locked and confirm popups.
                    if(NextUpgradeAllowed() || UpgradeTarget.UpgradeStage == maxUpgrades) {
                        yield return new ContextMenuButtonConfig {
                            Icon = "icon_level_aufstieg",
                            ClickDelegate = OnUpgradeButtonClicked,
                            CloseOnClick = true,
                            CurrentAmount = UpgradeTarget.UpgradeStage,
                            MaxAmount = maxUpgrades,
                            Priority = 5f
                        };
                    } else {
                        yield return new ContextMenuButtonConfig {
                            Icon = "icon_level_aufstieg",
                            ClickDelegate = OnLockedUpgradeButtonClicked,
                            CloseOnClick = true,
                            CurrentAmount = UpgradeTarget.UpgradeStage,
                            MaxAmount = maxUpgrades,
                            Priority = 5f,
                            RequiredLevel = GetNextPossibleUpgrade().MinLevel
                        };
                    }
                }
            }
        }
 
        /// <summary>
        /// Shows the same locked popup as ShowUpgradePopup, naming the next stage's minimum level.
        /// </summary>
        public void OnLockedUpgradeButtonClicked(ContextMenuButton button) {
            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, 
                        Loca.Get("popup_upgrade_locked_text", "level", GetNextPossibleUpgrade().MinLevel.ToString()), 
                        Loca.Get("popup_upgrade_locked_title"),
                        "icon_lock_grey",
                        null,
                        false,
                        null
                  ));
        }

        public void OnUpgradeButtonClicked(ContextMenuButton button) {
            ShowUpgradePopup();
        }

        /// <summary>
        /// Chooses one of three popups in order: max reached when no next stage exists, locked when
        /// the level is too low, otherwise a yes/no confirmation priced with the template's price.
        /// </summary>
        protected virtual void ShowUpgradePopup() {
            
            string upgradesLimitFormat = String.Empty;
            VOUpgradeTemplate nextUpgrade = GetNextPossibleUpgrade();
            
            if (nextUpgrade == null) {
                // Text keys are built from the building type string, which is empty for any target
                // that is not a BuildingDataProvider.
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, 
                            Loca.Get("max_upgrades_reached_" + GetBuildingTypeString() + "_text"), 
                            Loca.Get("max_upgrades_reached_" + GetBuildingTypeString() + "_title"),
                            "icon_level_aufstieg",
                            null,
                            false,
                            null
                  ));
                
                return;
            }
            
            if (!NextUpgradeAllowed()) {

                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, 
                        Loca.Get("popup_upgrade_locked_text", "level", GetNextPossibleUpgrade().MinLevel.ToString()), 
                        Loca.Get("popup_upgrade_locked_title"),
                        "icon_lock_grey",
                        null,
                        false,
                        null
                  ));

                return;
            }
            
            // Each money-cap amount of the next stage is truncated to int and appended to the
            // limit text, so a 2500.9 bonus becomes "2500". With no such bonus, the text stays
            // empty.
            if (nextUpgrade.UpgradeBoni != null) {
                foreach (VOUpgradeBonusTemplate upgradeBonusTemplate in nextUpgrade.UpgradeBoni) {
                    
                    if (upgradeBonusTemplate.Type == UpgradeType.MONEY_CAP) {
                        upgradesLimitFormat = upgradesLimitFormat + ((int) upgradeBonusTemplate.Amount);
                    }
                }
            }
            
            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, 
                    Loca.Get("confirm_upgrade_" + GetBuildingTypeString() + "_text", "limit", upgradesLimitFormat),
                    Loca.Get("confirm_upgrade_" + GetBuildingTypeString() + "_title"),
                    "icon_level_aufstieg",
                delegate {
                    // Yes starts the upgrade through the payment manager.
                    StartUpgrade(nextUpgrade);
                },delegate {
                    // No switches the available pin off until an upgrade is later finished through
                    // the finish pin.
                    _showUpgradePin = false;
                    Owner.GetModule<PinModule>().HidePin(_pinConfigUpgradeAvailable);
                    return;
                    
                },
                new IBasePrice[] { nextUpgrade.Price }
            ));
        }

        private void ContextMenuButtonClicked(ContextMenuButton button) {
            // The button is identified by its icon name, so only the accelerate button does
            // anything here.
            if (button.Config.Icon == "icon_fast_forward") {
                AccelerateUpgrade();
            }
        }
        
        public bool NextUpgradeAllowed() {
            VOUpgradeTemplate nextUpgrade = GetNextPossibleUpgrade();
            // False when no next stage exists, which includes the whole time an upgrade is
            // running, because GetNextPossibleUpgrade then returns null.
            return (nextUpgrade != null && _userLevel.Level.Level >= nextUpgrade.MinLevel);
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState) {
            _currentState = newState;
        }

        private string GetBuildingTypeString() {
            string typeString = String.Empty;

            if (UpgradeTarget is BuildingDataProvider) {
                typeString = (UpgradeTarget as BuildingDataProvider).BuildingType.TypeString;
            }
            return typeString;
        }
        
        private int MaxPossibleUpgradeStage() {

            int max = 0;
            foreach (VOUpgradeTemplate template in Templates) {
                if (_userLevel.Level.Level >= template.MinLevel) {
                    max ++;
                }
            }
            
            return max;
        }
        #region IPushNotificationProvider implementation

        public void CancelNotifications()
        {
            // Uses the same type and park-object id as the notification scheduled in StartUpgrade.
            _pnManager.CancelNotification(
                PushNotificationType.UpgradeFinished,
                Owner.GetModule<ParkObjectDataProvider>().Id);
        }

        #endregion

        #region IVisualStateProvider implementation

        public bool HasVisualState(string state)
        {
            // The state name is parsed as a stage number, so "2" holds from stage 2 onwards; a
            // non-numeric name makes int.Parse throw FormatException.
            return CurrentStage >= int.Parse(state);
        }

        /// <summary>
        /// Raised after an upgrade is finished, either through the finish pin or by acceleration.
        /// </summary>
        public event VisualStateChangedEvent OnStateChanged;

        #endregion
    }
}
