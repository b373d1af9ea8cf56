/*
 * Ties a breeding lair to the breeding manager's slots and shows the breeding state through pins
 * and context menu buttons. A slot belongs to this lair when its current breeding's EnclosureId
 * equals the enclosure instance id in the lair's data. UpdateSimulation shows the accelerate pin
 * while that breeding runs and switches to a finished burst pin once its remaining time reaches
 * zero. CommitPinAction finishes or accelerates the matching slot when a pin is clicked. The menu
 * offers either slot selection or acceleration, and ApplyBoni stores the upgrade stage.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Animals.Park;
    using GalsaNia.Quatatia.Modules.Breeding;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Pins;
    using GalsaNia.Quatatia.Modules.Upgrades;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Park.Simulation;
    using GalsaNia.Quatatia.Services;

    using UnityEngine;

    #endregion

    public class LairModule : IGameEntityModule, IContextMenuButtonProvider, IContextMenuProvider, ISimulationListener, IPinActionHandler, IUpgradable
    {
        #region Fields

        /// <summary>
        /// All four are supplied through the constructor; both pins are shown and hidden on the pin
        /// module.
        /// </summary>
        private IBreedingManager        _breedingManager;
        private EnclosureObjectDataProvider _dataProvider;
        private PinModule _pinModule;
        private IMessageBus _bus;

        #endregion

        // pin config for accelerating breeding
        private readonly PinConfig ACCELERATE_BREEDING_PIN = new PinConfig("accelerate_breeding_pin", PinBaseType.StandardPin, float.PositiveInfinity)
                                                                 {
                                                                     IconName = "icon_fast_forward",
                                                                     PinBaseType = PinBaseType.AccelerationPin,
                                                                     Sorting = PinSorting.High,
                                                                     Depth = -1
                                                                 };

        // pin config for finished breeding burst pin
        private readonly PinConfig BREEDING_FINISHED_PIN = new PinConfig("breeding_finished_pin", PinBaseType.StandardPin, float.PositiveInfinity)
                                                              {
                                                                  IconName = "icon_bestaetigen",
                                                                  Depth = 2,
                                                                  IsBurstPin = true,
                                                                  RemoveOnClick = true,
                                                                  PinBaseType = PinBaseType.GreenPin
                                                              };

        #region Constructors and Destructors

        public LairModule(IBreedingManager breedingManager, EnclosureObjectDataProvider dataProvider, PinModule pinModule, IMessageBus bus)
        {
            _breedingManager = breedingManager;
            _dataProvider = dataProvider;
            _pinModule = pinModule;
            _bus = bus;
        }
        #endregion

        #region Properties

        public GameEntity Owner { get; set; }

        // standard methods from the entity modules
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
                return typeof(LairContextMenu);
            }
        }

        public string Id
        {
            get
            {
                // The lair's own id from the data provider, not the enclosure instance id used to
                // match breeding slots.
                return _dataProvider.Id;
            }
        }

        /// <summary>
        /// The current upgrade stage of the lair.
        /// </summary>
        public int UpgradeStage
        {
            get
            {
                return _dataProvider.Data.UpgradeStage;
            }
        }

        /// <summary>
        /// Always false, so the lair never reports itself as under construction.
        /// </summary>
        public bool UnderConstruction
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Public Methods and Operators

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            // The buttons depend only on whether a breeding for this lair's enclosure sits in a
            // slot. Remaining time is not checked here, so a finished breeding still yields the
            // accelerate button.
            var currentSlot = GetCurrentBreedingSlot();

            // only show the button if there is currently no running breeding
            if (currentSlot == null)
            {
                yield return new ContextMenuButtonConfig
                        {
                            Icon = "icon_breeding_orange",
                            CloseOnClick = true,
                            ClickDelegate = OnShowBreedingSlotsClicked,
                            ToolTip = Loca.Get("tt_show_breeding_slots")
                        };
            }
            else
            {
                // The remaining seconds and the animal's BreedingDuration give the button its
                // progress, for example 120 of 600 seconds left. First throws if the enclosure
                // holds no animal.
                var remainingSeconds = currentSlot.CurrentBreeding.BreedingTime.GetRemainingSeconds();

                // the animal that's been mated
                var animal = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().First();

                // show the accelerate pin if there is a running breeding
                yield return new ContextMenuButtonConfig
                {
                    Icon = "icon_fast_forward",
                    CloseOnClick = true,
                    ClickDelegate = (btn) =>
                    {
                        // The lambda captures the slot found when the menu was built and does not
                        // look it up again at click time.
                        _breedingManager.AccelerateBreeding(currentSlot);
                    },
                    ToolTip = Loca.Get("accelerate_breeding_title"),
                    RemainingSeconds = remainingSeconds,
                    MaxAmount = animal.GetModule<AnimalDataProvider>().Template.BreedingDuration
                };
            }
        }

        private void OnShowBreedingSlotsClicked(ContextMenuButton button)
        {
            var enclosure = _dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>();

            // A slot is free when it has no cleaning timer, or one that has run out, and holds no
            // breeding. The first such slot is passed to the window.
            var firstUnlockedButFreeSlot = _breedingManager.BreedingSlots.FirstOrDefault(e => (e.CleaningTime == null || e.CleaningTime.GetRemainingSeconds() <= 0) && e.CurrentBreeding == null);

            // only open the breeding slot selection window when there is at least one free slot unlocked
            if (firstUnlockedButFreeSlot != null)
                _breedingManager.ShowBreedingWindow(enclosure, firstUnlockedButFreeSlot);
            else
            {
                // With no free slot, a NoFreeSlots reason popup is shown for this enclosure
                // instead of the window.
                _breedingManager.ValidationHelper.ShowReasonPopup(BreedingImpossibleReason.NoFreeSlots, enclosure);
            }
        }

        /// <summary>
        /// Left empty; all pin updates happen in UpdateSimulation.
        /// </summary>
        public void AdvanceSimulation(ParkState state)
        {

        }

        public void UpdateSimulation()
        {
            // Sets both pins on every call, so exactly one is visible while a matching breeding
            // exists and neither when none matches.
            var currentSlot = GetCurrentBreedingSlot();

            if (currentSlot != null)
            {
                if (currentSlot.CurrentBreeding.BreedingTime.GetRemainingSeconds() <= 0)
                {
                    _pinModule.ShowPin(BREEDING_FINISHED_PIN);
                    _pinModule.HidePin(ACCELERATE_BREEDING_PIN);
                }
                else
                {
                    // The accelerate pin's Data is set to the running breeding's timer before
                    // showing, because the same config instance is reused on every call.
                    ACCELERATE_BREEDING_PIN.Data = currentSlot.CurrentBreeding.BreedingTime;
                    _pinModule.ShowPin(ACCELERATE_BREEDING_PIN);
                    _pinModule.HidePin(BREEDING_FINISHED_PIN);
                }
            }
            else
            {
                _pinModule.HidePin(ACCELERATE_BREEDING_PIN);
                _pinModule.HidePin(BREEDING_FINISHED_PIN);
            }
        }

        /// <summary>
        /// Returns the first slot whose breeding belongs to this lair's enclosure, or null. Slots
        /// without a breeding are skipped.
        /// </summary>
        private VOBreedingSlot GetCurrentBreedingSlot()
        {
            foreach (var breedingSlot in _breedingManager.BreedingSlots)
            {
                if (breedingSlot.CurrentBreeding != null && breedingSlot.CurrentBreeding.EnclosureId == _dataProvider.Data.EnclosureInstanceId)
                {
                    return breedingSlot;
                }
            }
            return null;
        }
        /// <summary>
        /// Pins are told apart by reference against the two config fields.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig)
        {
            // finish breeding from pin?
            if (pinConfig == BREEDING_FINISHED_PIN)
            {
                // The slot is looked up again, and only one whose time has run out is finished, so
                // a click after the state has changed does nothing.
                var finishedBreeding = _breedingManager.BreedingSlots.FirstOrDefault(
                    e => e.CurrentBreeding != null && e.CurrentBreeding.EnclosureId == _dataProvider.Data.EnclosureInstanceId && e.CurrentBreeding.BreedingTime.GetRemainingSeconds() <= 0);

                if (finishedBreeding != null)
                {
                    _breedingManager.FinishBreeding(finishedBreeding);
                }
            }
            // accelerate from actual pin button (also = quickie-option)
            else if (pinConfig == ACCELERATE_BREEDING_PIN)
            {
                // Only a breeding with time left is accelerated; a remaining time of zero or less
                // matches no slot.
                var currentBreeding = _breedingManager.BreedingSlots.FirstOrDefault(
                    e => e.CurrentBreeding != null && e.CurrentBreeding.EnclosureId == _dataProvider.Data.EnclosureInstanceId && e.CurrentBreeding.BreedingTime.GetRemainingSeconds() > 0);

                if (currentBreeding != null)
                {
                    _breedingManager.AccelerateBreeding(currentBreeding);
                }
            }
        }

        public void ApplyBoni(Upgrades.VOUpgrade upgrade)
        {
            // Only the stage number is stored; UpgradeStage reads it back from the same data.
            _dataProvider.Data.UpgradeStage = upgrade.Template.Stage;
        }

        /// <summary>
        /// Does nothing for lairs.
        /// </summary>
        public void IncreaseUpgradeTypeStatistics()
        {
        }

        #endregion
    }
}
