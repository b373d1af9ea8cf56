/*
 * An entity module for the ticket office building. It offers a context menu with a collect button
 * and a zoo-level button. It keeps a money pin whose progress data shows Money against MaxMoney
 * and an estimated fill time. A green progress pin shows between a threshold percentage and the
 * cap, and a red pin shows when full. The collect button or either pin runs
 * CollectTicketOfficeCommand and hides both pins. MONEY_CAP upgrade bonuses raise MaxMoney.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Tips.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.ZooLevel;

namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    public class TicketOfficeModule : IGameEntityModule, IContextMenuButtonProvider, IContextMenuProvider, ISimulationListener, IPinActionHandler, IUpgradeBonusHandler
    {
        private BuildingDataProvider _building;

        private PinModule _pinModule;
        private ITicketOfficeManager _manager;
        private IVisitorManager _visitorManager;
        private IGameConstants _gameConstants;
        /// <summary>
        /// This single progress object is attached to MONEY_PIN in the constructor and updated in
        /// place by UpdateMoneyPin.
        /// </summary>
        private PinProgressData _moneyPinData;
        private IMessageBus _bus;

        /// <summary>
        /// The object initializer sets PinBaseType after the constructor runs, so this pin ends up
        /// a ProgressPin.
        /// </summary>
        private readonly PinConfig MONEY_PIN = new PinConfig("money_pin", PinBaseType.StandardPin) { PinBaseType = PinBaseType.ProgressPin, IconName = "icon_currency_default", OffsetX = 100, OffsetY = 300, IsBurstPin = true, Depth = 2, PinEffectColor = PinEffectColor.Green, ClickSound = "collect_coin" };
        /// <summary>
        /// The red pin keeps the StandardPin type and gets no progress data.
        /// </summary>
        private readonly PinConfig MONEY_PIN_RED = new PinConfig("money_pin_red", PinBaseType.StandardPin) { IconName = "geld_abholen", OffsetX = 100, OffsetY = 300, IsBurstPin = true, Depth = 2, PinEffectColor = PinEffectColor.Green, ClickSound = "collect_coin" };

        public TicketOfficeModule(BuildingDataProvider building, PinModule pinModule, ITicketOfficeManager manager, IVisitorManager visitorManager, IGameConstants gameConstants, IMessageBus bus)
        {
            _building = building;
            _pinModule = pinModule;
            _manager = manager;
            _visitorManager = visitorManager;
            _gameConstants = gameConstants;
            _bus = bus;

            _moneyPinData = new PinProgressData();

            // The pin configs are instance fields, so each module gets its own progress data.
            MONEY_PIN.Data = _moneyPinData;
        }

        #region IGameEntityModule members
        public GameEntity Owner { get; set; }

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                return false;
            }
        }

        public Type ContextMenu
        {
            get
            {
                return typeof(TicketOfficeContextMenu);
            }
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            var config = new ContextMenuButtonConfig();
            config.Icon = "icon_currency_default";
            config.ClickDelegate = OnCollect;
            // The button is enabled only when Money is strictly above 1, so exactly 1.0 leaves it
            // disabled.
            config.Enabled = _building.Data.TicketOfficeInfo.Money > 1;
            yield return config;
            yield return new ContextMenuButtonConfig { Icon = "icon_level", ClickDelegate = ShowZooLevel };
        }

        private void ShowZooLevel(ContextMenuButton button)
        {
            _bus.Publish(new Navigate(this, typeof(ZooLevelWindow), NavigateAction.Show, WindowMode.ShowOverlay, null, true, true, true));
        }

        private void OnCollect(ContextMenuButton button)
        {
            CollectMoney();
            // Both pins are hidden after collecting. UpdateSimulation shows one again once Money
            // passes the threshold.
            _pinModule.HidePin(MONEY_PIN);
            _pinModule.HidePin(MONEY_PIN_RED);
        }

        private void CollectMoney()
        {
            CollectTicketOfficeCommand command = new CollectTicketOfficeCommand(_building);
            command.Execute();
            // The pin data is refreshed right away so the progress reflects the money just
            // removed.
            UpdateMoneyPin();
        }
        #endregion



        #region ISimulationListener

		public void AdvanceSimulation(ParkState state)
        {
            // Only the pin data is refreshed here. Which pin is visible is decided in
            // UpdateSimulation.
            UpdateMoneyPin();
        }

		private void UpdateMoneyPin ()
		{
            _moneyPinData.CurrentProgressAmount = (int)_building.Data.TicketOfficeInfo.Money;
            _moneyPinData.MaxProgressAmount = _building.Data.TicketOfficeInfo.MaxMoney;
            // The remaining room is divided by income per tick and multiplied by 60. For MaxMoney
            // 500, Money 200, rate 0.5 and 20 visitors, that is 300 / 10 × 60 = 1800. FinishTime
            // is null when the rate or visitor count is zero, which avoids dividing by zero.
            _moneyPinData.FinishTime = _manager.CurrentIncreasePerVisitor>0 && _visitorManager.CurrentVisitors > 0 ? EpochTime.FromDelta((long)((_building.Data.TicketOfficeInfo.MaxMoney - _building.Data.TicketOfficeInfo.Money) / (_manager.CurrentIncreasePerVisitor * _visitorManager.CurrentVisitors)*60)) : null;
		}

		public void UpdateSimulation ()
		{
            // This is the show threshold as a share of the cap. For MaxMoney 500 and a constant of
            // 20, the threshold is 100.
            var percent = _building.Data.TicketOfficeInfo.MaxMoney / 100f * _gameConstants.GetNumber("ticket_office_show_pin_percentage");

            // Below the threshold, no pin is shown.
            if (_building.Data.TicketOfficeInfo.Money < percent)
            {
                _pinModule.HidePin(MONEY_PIN);
                _pinModule.HidePin(MONEY_PIN_RED);
            }
	        else if (_building.Data.TicketOfficeInfo.Money >= _building.Data.TicketOfficeInfo.MaxMoney)
	        {
	            // At or above the cap, only the red pin is shown.
	            _pinModule.HidePin(MONEY_PIN);
                _pinModule.ShowPin(MONEY_PIN_RED);
            }
            else
            {
                // Between the threshold and the cap, only the green progress pin is shown.
                _pinModule.HidePin(MONEY_PIN_RED);
                _pinModule.ShowPin(MONEY_PIN);
            }
		}
		#endregion

        #region IPinActionHandler
        public void CommitPinAction(PinConfig pinConfig)
        {
            // The action runs only for this module's own two pin configs; other pins are ignored.
            if (pinConfig == MONEY_PIN || pinConfig == MONEY_PIN_RED)
            {
                CollectMoney();
                _pinModule.HidePin(MONEY_PIN);
                _pinModule.HidePin(MONEY_PIN_RED);
            }
        }

        #endregion

        #region IUpgradeBonusHandler members
        public void ApplyBonus(VOUpgradeBonusTemplate bonus)
        {
            if (bonus.Type == UpgradeType.MONEY_CAP)
            {
                // The amount is cast to int and added to the cap. Each bonus applied raises the
                // cap again.
                _building.Data.TicketOfficeInfo.MaxMoney += (int)bonus.Amount;
            }
        }
        #endregion
    }


}
