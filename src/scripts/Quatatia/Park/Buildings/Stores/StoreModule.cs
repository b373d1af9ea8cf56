/*
 * Runs the store side of a building: its money pin, its collect button and whether its visitor
 * action spots are open. UpdateSimulation and PurchasePerformed both refresh the pin from the
 * building's VOStore. Collecting through the context menu button or through either money pin runs
 * a CollectMoneyCommand. Action spots are occupied while the building is under construction or has
 * an unfinished upgrade, and they are released once neither holds. OnRendererInit passes this
 * module and the purchase manager to each spot.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Visitors.Purchase;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Buildings.Stores
{
    public class StoreModule : WorldActionSpotProviderModule,
        IContextMenuProvider,
        IContextMenuButtonProvider,
        IPinActionHandler,
        ISimulationListener,
        IUpgradeBonusHandler
    {
        private BuildingDataProvider _building;
        private IVisitorPurchaseManager _visitorPurchaseManager;
        private IMessageBus _messageBus;
        private PinModule _pinModule;
        /// <summary>
        /// Remembers whether the spots are currently occupied, so that OccupyAllActionSpots runs
        /// only on a change of state and not on every update.
        /// </summary>
        private bool _actionSpotsBlocked;
        private IGameConstants _gameConstants;

        /// <summary>
        /// RefreshMoneyPin writes the current and maximum money into this object, which the
        /// constructor attaches to MONEY_PIN as its data.
        /// </summary>
        private PinProgressData _moneyPinData;

        /// <summary>
        /// The PinConfig is built as a StandardPin, and the initializer then changes it to a
        /// ProgressPin. This pin shows while money is above the threshold but below the cap.
        /// </summary>
        public readonly PinConfig MONEY_PIN = new PinConfig("store_money_pin", PinBaseType.StandardPin)
        {
            PinBaseType = PinBaseType.ProgressPin,
            IconName = "icon_currency_default",
            RemoveOnClick = true,
            Sorting = PinSorting.High,
            PinEffectColor = PinEffectColor.Green
        };

        /// <summary>
        /// Shown instead of MONEY_PIN once the money has reached the cap.
        /// </summary>
        private readonly PinConfig MONEY_PIN_RED = new PinConfig("store_money_pin_red", PinBaseType.StandardPin)
        {
            IconName = "geld_abholen",
            RemoveOnClick = true,
            Sorting = PinSorting.High,
            PinEffectColor = PinEffectColor.Green
        };

        public StoreModule(BuildingDataProvider building,
                           IVisitorPurchaseManager purchaseManager,
                           PathManager pathManager,
                           PinModule pinModule,
                           IMessageBus bus,
                           IGameConstants gameConstants) : base(pathManager)
        {
            _building = building;
            _visitorPurchaseManager = purchaseManager;
            _pinModule = pinModule;
            _messageBus = bus;
            _actionSpotsBlocked = false;
            _gameConstants = gameConstants;
            _moneyPinData = new PinProgressData();
            MONEY_PIN.Data = _moneyPinData;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return false; }
        }

        public System.Type ContextMenu
        {
            get { return typeof(StoreContextMenu); }
        }

        public VOStoreTemplate StoreTemplate
        {
            get { return _building.Template.store_info; }
        }

        public VOStore StoreData
        {
            get { return _building.Data.StoreInfo; }
        }

        public void PurchasePerformed()
        {
            RefreshMoneyPin();
        }

        private void RefreshMoneyPin()
        {
            // Money is a float. The progress value is floored, so 49.9 shows as 49.
            _moneyPinData.CurrentProgressAmount = Mathf.FloorToInt(StoreData.Money);
            _moneyPinData.MaxProgressAmount = StoreData.MoneyCap;

            // The threshold is a percentage of the cap. With a cap of 200 and the constant at 25,
            // the threshold is 50. Dividing by 100f keeps the integer cap from being truncated.
            float amount = StoreData.MoneyCap / 100f * _gameConstants.GetNumber("shop_show_pin_percentage");

            // At exactly the threshold no pin shows. With the threshold at 50, money of 120 shows
            // the green pin, money of 200 shows the red pin, and money of 50 hides both.
            if (StoreData.Money > amount)
            {
                if (StoreData.Money >= StoreData.MoneyCap)
                {
                    // Shows one pin and hides the other, so the two money pins never appear
                    // together.
                    _pinModule.ShowPin(MONEY_PIN_RED);
                    _pinModule.HidePin(MONEY_PIN);
                }
                else
                {
                    _pinModule.ShowPin(MONEY_PIN);
                    _pinModule.HidePin(MONEY_PIN_RED);
                }
            }
            else
            {
                _pinModule.HidePin(MONEY_PIN);
                _pinModule.HidePin(MONEY_PIN_RED);
            }
        }

        #region IContextMenuButtonProvider

        /// <summary>
        /// This is an iterator, so the check runs when the menu enumerates it. It yields nothing
        /// during construction or while an upgrade is running.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            if (!_building.UnderConstruction && !HasRunningUpgrade())
            {
                ContextMenuButtonConfig item = new ContextMenuButtonConfig()
                {
                    Icon = "icon_currency_default",
                    ClickDelegate = OnCollectMoney,
                    CurrentAmount = (int)StoreData.Money,
                    MaxAmount = StoreData.MoneyCap,
                    Priority = 3,
                };
                yield return item;
            }
        }

        private void OnCollectMoney(ContextMenuButton button)
        {
            // An empty store ignores the button.
            if (StoreData.Money > 0)
            {
                CollectMoney();
            }
        }

        private void CollectMoney()
        {
            CollectMoneyCommand command = new CollectMoneyCommand(this);
            command.Execute();
        }

        #endregion

        public void CommitPinAction(PinConfig pinConfig)
        {
            // The pins are compared by reference. Clicking either money pin collects, and this
            // path does not check for zero money.
            if (pinConfig == MONEY_PIN || pinConfig == MONEY_PIN_RED)
            {
                CollectMoney();
            }
        }

        #region ISimulationListener

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            RefreshMoneyPin();

            // Blocks the spots when construction or an upgrade begins. The else branch unblocks
            // them only after both have ended.
            if (_actionSpotsBlocked == false && (_building.UnderConstruction || HasRunningUpgrade()))
            {
                OccupyAllActionSpots(true);
                _actionSpotsBlocked = true;
            }
            else if (_actionSpotsBlocked == true && !HasRunningUpgrade() && !_building.UnderConstruction)
            {
                OccupyAllActionSpots(false);
                _actionSpotsBlocked = false;
            }
        }
        #endregion

        public override void OnRendererInit()
        {
            base.OnRendererInit();
            // The foreach casts each spot, so every action spot must be a StoreActionSpot.
            foreach (StoreActionSpot spot in ActionSpots)
            {
                spot.Init(this, _visitorPurchaseManager);
            }
        }

        /// <summary>
        /// Only a MONEY_CAP bonus changes the store. It raises this building's own VOStore cap, not
        /// the template, and a fractional amount is truncated.
        /// </summary>
        public void ApplyBonus(VOUpgradeBonusTemplate bonus)
        {
            if (bonus.Type == UpgradeType.MONEY_CAP)
            {
                StoreData.MoneyCap += (int)bonus.Amount;
            }
        }

        public bool HasRunningUpgrade()
        {
            // A missing upgrade list counts as no running upgrade. Otherwise any single unfinished
            // upgrade returns true.
            if (_building.Data.Upgrades != null)
            {
                foreach (VOUpgrade currentUpgrade in _building.Data.Upgrades)
                {
                    if (!currentUpgrade.Finished)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
