/*
 * Drives the breeding building's pins and context menu from the breeding manager's slots. Each
 * simulation update scans every slot and shows or hides two pins: one when some unlocked slot is
 * free for a new breeding, and one when some breeding has run out its time. Clicking the first
 * pin, or the context menu button, opens the breeding slots window. Clicking the second pin
 * finishes every completed breeding. AdvanceSimulation does nothing, so pin visibility is rebuilt
 * from scratch on each UpdateSimulation call.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class BreedingBuildingModule : IGameEntityModule, IPinActionHandler, ISimulationListener, IContextMenuProvider, IContextMenuButtonProvider
	{
		private BuildingDataProvider _dataProvider;
		private PinModule _pinModule;
		private IMessageBus _bus;
		private IBreedingManager _breedingManager;

		/// <summary>
		/// Pin for a slot that can take a new breeding; it stays until UpdateSimulation hides it
		/// again.
		/// </summary>
		readonly PinConfig BREEDING_PIN = new PinConfig("breeding_pin", PinBaseType.StandardPin, float.PositiveInfinity) {IconName = "icon_breeding_orange", Depth = 1 };
		/// <summary>
		/// Pin for finished breedings; unlike BREEDING_PIN it is a green burst pin at a higher
		/// depth that is removed when clicked.
		/// </summary>
		readonly PinConfig BREEDING_FINISHED_PIN = new PinConfig("breeding_finished_pin", PinBaseType.StandardPin, float.PositiveInfinity) {IconName = "icon_bestaetigen", Depth = 2, IsBurstPin = true, RemoveOnClick = true, PinBaseType = PinBaseType.GreenPin };

		public BreedingBuildingModule (BuildingDataProvider dataProvider, PinModule pinModule, IMessageBus bus, IBreedingManager breedingManager)
		{
			_dataProvider = dataProvider;
			_pinModule = pinModule;
			_bus = bus;
			_breedingManager = breedingManager;
		}

		public GameEntity Owner { get; set; }

		public bool AvoidContextMenuWhenHandled {
			get { return false; }
		}

		public Type ContextMenu {
			get { return typeof(BuildingContextMenu); }
		}

		public void AdvanceSimulation (ParkState state)
		{

		}

		public void UpdateSimulation ()
		{
			// Outside the Default state neither pin is touched, so both keep whatever visibility
			// they last had.
			if (Owner.CurrentState != GameEntityState.Default) {
				return;
			}

			// Both flags start false, so a building under construction, or one with no qualifying
			// slot, hides both pins.
			bool showPin = false;
			bool showFinishedPin = false;

			if (!_dataProvider.UnderConstruction) {
				foreach (var slot in _breedingManager.BreedingSlots) {
					if (!slot.Locked) {
						// A slot counts as free when nothing is breeding in it and it either has
						// no cleaning time or that time has run out. The continue skips the
						// finished check, which could not match anyway without a breeding.
						if (slot.CurrentBreeding == null && (slot.CleaningTime == null || slot.CleaningTime.GetRemainingSeconds () <= 0)) {
							showPin = true;
							continue;
						} 
					}

					// Locked slots also reach this check, so a finished breeding in a locked slot
					// still raises the finished pin. Example: one free slot plus one slot whose
					// breeding time is up shows both pins.
					if (slot.CurrentBreeding != null && slot.CurrentBreeding.BreedingTime.GetRemainingSeconds() <= 0) {
						showFinishedPin = true;
					}
				}
			}

			if (showPin) {
				_pinModule.ShowPin(BREEDING_PIN);
			} else {
				_pinModule.HidePin (BREEDING_PIN);
			}

			if (showFinishedPin) {
				_pinModule.ShowPin(BREEDING_FINISHED_PIN);
			} else {
				_pinModule.HidePin (BREEDING_FINISHED_PIN);
			}
		}

		public void CommitPinAction (PinConfig pinConfig)
		{
			if (pinConfig == BREEDING_PIN) {
				_breedingManager.ShowBreedingSlotsWindow ();
			} else if (pinConfig == BREEDING_FINISHED_PIN) {
				// ToArray copies the slots first, so FinishBreeding may change the manager's slot
				// collection without disturbing this loop; the filter repeats the finished test
				// from UpdateSimulation.
				var finishedSlots = _breedingManager.BreedingSlots.ToArray().Where (e => e.CurrentBreeding != null && e.CurrentBreeding.BreedingTime.GetRemainingSeconds () <= 0);
				foreach (var slot in finishedSlots) {
					if (slot != null) {
						_breedingManager.FinishBreeding (slot);
					}
				}
			}
		}

		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig ()
		{
			// The button is offered only while the building data has no completion time; otherwise
			// the sequence is empty.
			if (_dataProvider.Data.CompletionTime == null) {

				yield return new ContextMenuButtonConfig {
					Icon = "icon_breeding_orange",
					CloseOnClick = true,
					ClickDelegate = OnShowBreedingSlotsClicked,
					ToolTip = Loca.Get ("tt_show_breeding_slots")
				};
			}

		}

		private void OnShowBreedingSlotsClicked (ContextMenuButton button)
		{
			_breedingManager.ShowBreedingSlotsWindow ();
		}
	}
}
