/*
 * Gives a building its waste bin behaviour. The fill count lives in the building's data and the
 * cap in its template; setting CurrentWaste shows the full-bin pin when the count equals the cap
 * and hides it otherwise. The player empties the bin by committing that pin or through a context
 * menu button showing count and cap, and both paths end in CollectWasteBinCommand. Visitors and
 * garbagemen use the bin through the WasteBinActionSpot it creates, and UpdateSimulation re-shows
 * the pin while the bin is full.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Waste.Commands;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    public class WasteBinModule : ActionSpotProviderModule, IPinActionHandler, ISimulationListener, IContextMenuProvider, IContextMenuButtonProvider
    {
        private BuildingDataProvider _dataProvider;
        private PinModule                           _pinModule;
        /// <summary>
        /// One config per module instance; CommitPinAction compares incoming configs against this
        /// field.
        /// </summary>
        private readonly PinConfig                  WASTE_BIN_PIN   = new PinConfig("waste_bin_pin", PinBaseType.StandardPin)           { IconName = "icon_level", Depth = 1, PinBaseType = PinBaseType.WastePin, Sorting = PinSorting.High, IsBurstPin = true };

        public WasteBinModule(BuildingDataProvider dataProvider, PathManager pathManager, PinModule pinModule) : base(pathManager)
        {
            _dataProvider = dataProvider;
            _pinModule = pinModule;
        }

        public string Id { get { return _dataProvider.Id; } }

        /// <summary>
        /// False once the count reaches the cap; with a cap of 10, counts 0 to 9 leave space.
        /// </summary>
        public bool HasSpace { get { return _dataProvider.Data.CurrentWaste < _dataProvider.Template.WasteCap; } }

        public int CurrentWaste {
            get
            {
                return _dataProvider.Data.CurrentWaste;
            }
            set
            {
                _dataProvider.Data.CurrentWaste = value;
                // Uses exact equality: with a cap of 10, setting 10 shows the pin and setting 0
                // after collection hides it.
                if (_dataProvider.Data.CurrentWaste == _dataProvider.Template.WasteCap)
                {
                    _pinModule.ShowPin(WASTE_BIN_PIN);
                }
                else
                {
                    _pinModule.HidePin(WASTE_BIN_PIN);
                }
            }
        }

        public int WasteCap { get { return _dataProvider.Template.WasteCap; } }

        public bool AvoidContextMenuWhenHandled
        {
            get { return false; }
        }

        public Type ContextMenu {
            get
            {
                return typeof(BuildingContextMenu);
            }
        }

        /// <summary>
        /// A single button whose amounts are read each time the menu enumerates it.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig() {
            yield return new ContextMenuButtonConfig()
            {
                Icon = "icon_mood_reason_waste",
                ClickDelegate = OnCollectWasteBin,
                CurrentAmount = CurrentWaste,
                MaxAmount = WasteCap,
                Priority = 3
            };
        }

        internal override IActionSpot CreateActionSpot(GalsaNia.Core.Game.Cell cell)
        {
            // The spot is placed at the bin owner's cell position in world space.
            return new Entities.WasteBinActionSpot(cell, this, Owner.Spatial.Cell.ToWorldPos());
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Collects whatever the count is, unlike the menu button, which needs at least one
            // unit.
            if (pinConfig == WASTE_BIN_PIN)
            {
                CollectWasteBin();
            }
        }

        private void OnCollectWasteBin(ContextMenuButton button)
        {
            if (CurrentWaste > 0)
            {
                CollectWasteBin();
            }
        }

        private void CollectWasteBin()
        {
            // This sound plays before the command, and the command plays its own empty_bin sound
            // as well.
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("xp_einsammeln");

            CollectWasteBinCommand command = new CollectWasteBinCommand(this);
            command.Execute();
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Only ever shows the pin here; hiding is left to the CurrentWaste setter.
            if (_dataProvider.Data.CurrentWaste == _dataProvider.Template.WasteCap)
            {
                _pinModule.ShowPin(WASTE_BIN_PIN);
            }
        }
    }
}
