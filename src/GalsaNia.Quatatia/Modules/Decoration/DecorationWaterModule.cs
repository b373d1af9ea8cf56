/*
 * Tracks whether a plant decoration needs water and drives its watering pin from that. On each
 * simulation update it reads the need from the stored water time and shows or hides the pin. It
 * publishes a WaterNeedChangedMessage only when the need flips. Watering comes in two ways: a
 * committed pin action, or a WaterPlantPin dragged over the entity. Both run WaterPlantCommand,
 * publish a water-drop particle effect sized to the entity's collider, and then check the need
 * again at once, so the pin goes away without waiting for the next update.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Decoration.Plants;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class DecorationWaterModule : IGameEntityModule, ISimulationListener, IPinActionHandler, IEntityDragOverHandler {
		private DecorationDataProvider _dataProvider;
		private IMessageBus _bus;
		/// <summary>
		/// Holds the need state that was last published. The constructor seeds it from NeedsWater,
		/// so an entity that already needs water when it is created does not publish a change on
		/// its first update.
		/// </summary>
		private bool _needActive;
		private PinModule _pinModule;
		private Vector3 entitySize;

		/// <summary>
		/// CommitPinAction compares the incoming config with this instance using ==. Each module
		/// builds its own instance of it.
		/// </summary>
		public readonly PinConfig WATER_PIN = new PinConfig("water_pin", PinBaseType.StandardPin, Mathf.Infinity) {
			IconName = "giessen",
			Depth = 1,
			PinBaseType = PinBaseType.WaterPlantPin,
			Sorting = PinSorting.High,
			IsBurstPin = true,
			PinEffectColor = PinEffectColor.Blue
		};

		public DecorationWaterModule(DecorationDataProvider dataProvider, IMessageBus bus, PinModule pinModule) {
			_dataProvider = dataProvider;
			_bus = bus;
			_needActive = NeedsWater;
			_pinModule = pinModule;
		}

		#region IGameEntityModule implementation
		public GameEntity Owner {
			get;
			set;
		}
		#endregion

		/// <summary>
		/// A null water time means there is no need. Otherwise the need starts once the stored time
		/// is in the past.
		/// </summary>
		public bool NeedsWater {
			get {
				return _dataProvider.Data.WaterTime != null && _dataProvider.Data.WaterTime.isPast();
			} 
		}

		#region ISimulationListener implementation
		public void AdvanceSimulation(ParkState state) {
		}

		public void UpdateSimulation() {
			UpdateNeed();
		}
		#endregion

		/// <summary>
		/// Example: NeedsWater is true and _needActive is false, so the pin is shown and a message
		/// carrying true is published. On the next update the need is still true, so the pin is
		/// shown again but nothing is published.
		/// </summary>
		private void UpdateNeed() {
			if (NeedsWater) {
				_pinModule.ShowPin(WATER_PIN);
				if (!_needActive) {
					_needActive = true;
					_bus.Publish(new WaterNeedChangedMessage(this, _needActive, _dataProvider));
				}
			} else {
				_pinModule.HidePin(WATER_PIN);
				if (_needActive) {
					_needActive = false;
					_bus.Publish(new WaterNeedChangedMessage(this, _needActive, _dataProvider));
				}
			}
		}

		#region IPinActionHandler implementation

		public void CommitPinAction(PinConfig pinConfig) {
			if (pinConfig == WATER_PIN) {
				WaterPlant();
			} 
		}

		/// <summary>
		/// Returns early when no water time is set or seconds still remain. A drag or pin action on
		/// a plant that does not yet need water then has no effect.
		/// </summary>
		private void WaterPlant() {
			if (_dataProvider.Data.WaterTime == null || _dataProvider.Data.WaterTime.GetRemainingSeconds() > 0)
				return;
			
			WaterPlantCommand waterCommand = new WaterPlantCommand(_dataProvider);
			waterCommand.Execute();
			MeshRenderModule mesh = (MeshRenderModule)Owner.Renderer;
			// The effect is sized from the bounds of the first collider found under the prefab
			// instance. With no prefab instance or no collider, the size is zero.
			Collider c = mesh.PrefabInstance != null ? mesh.PrefabInstance.GetComponentInChildren<Collider>() : null;

			if (c != null)
				entitySize = c.bounds.size;
			else
				entitySize = Vector3.zero;
			
			ParticleVisualEffect effect = new ParticleVisualEffect(Owner.Spatial.Cell.CenterWorldPos(), entitySize, "WaterDrop");
			_bus.Publish(new EffectMessage(this, effect));
			// Checking the need again right after the command has pushed the water time forward
			// hides the pin and publishes the false state straight away.
			UpdateNeed();
		}
		#endregion

		#region IEntityDragOverHandler implementation
		/// <summary>
		/// Only a dragged WaterPlantPin starts watering. Null and any other dragged object are
		/// ignored.
		/// </summary>
		public void HandleDragOver(object draggedObject) {
			if (draggedObject != null && draggedObject is WaterPlantPin) {
				WaterPlant();
			}
		}
		#endregion
	}
}
