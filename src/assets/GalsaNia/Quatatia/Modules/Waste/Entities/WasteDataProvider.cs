/*
 * Module on each waste entity; it holds the entity's VOWaste record and lets the player or a
 * garbageman clear it. Every simulation update shows the waste pin. Committing that pin, or
 * dragging a CollectWastePin over the entity, runs CollectWaste: it publishes a CleanDust particle
 * effect at the entity's centre cell and executes CollectWasteCommand, which removes the entity.
 * Garbagemen reach the waste through the WasteActionSpot it creates.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    public class WasteDataProvider : ActionSpotProviderModule, IGameEntityModule, IPinActionHandler, ISimulationListener, IEntityDragOverHandler, ITemplateNameProviderModule
    {
        private VOWaste             _data;
        private PinModule           _pinModule;
        private IWasteManager _wasteManager;

        /// <summary>
        /// Public and per instance; CommitPinAction reacts only to this config.
        /// </summary>
        public readonly PinConfig   WASTE_PIN   = new PinConfig("waste_pin", PinBaseType.StandardPin)       {IconName = "kehrschaufel", Depth = 1, PinBaseType = PinBaseType.WastePin, Sorting = PinSorting.High, IsBurstPin = true};

        public WasteDataProvider(VOWaste data, PathManager pathManager, PinModule pinModule, IWasteManager wasteManager) : base (pathManager)
        {
            _data = data;
            _pinModule = pinModule;
            _wasteManager = wasteManager;
        }

        public VOWaste Data { get { return _data; } }

        public string TemplateName { get { return "waste"; } }

        public GameEntityType GameEntityType { get { return GameEntityTypeZoo.WASTE; } }

        public void AdvanceSimulation(ParkState state)
        {
        }

        internal override IActionSpot CreateActionSpot(GalsaNia.Core.Game.Cell cell)
        {
            // Uses the cell's centre position, while the bin spot uses ToWorldPos.
            return new Entities.WasteActionSpot(cell, this, Owner.Spatial.Cell.CenterWorldPos());
        }

        public void UpdateSimulation()
        {
            // Shown on every update, and nothing in this module hides it.
            _pinModule.ShowPin(WASTE_PIN);
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            if (pinConfig == WASTE_PIN)
            {
                CollectWaste();
            }
        }

        public void HandleDragOver(object draggedObject)
        {
            // Only a dragged CollectWastePin triggers collection; any other dragged object is
            // ignored.
            if (draggedObject != null && draggedObject is CollectWastePin)
            {
                CollectWaste();
            }
        }

        private void CollectWaste()
        {
            // The effect is published before the command removes the entity, while Owner is still
            // available.
            ParticleVisualEffect effect = new ParticleVisualEffect(Owner.Spatial.CenterCell.ToWorldPos(), Vector3.zero, "CleanDust", null);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));

            CollectWasteCommand command = new CollectWasteCommand(this, _wasteManager);
            command.Execute();
        }
    }
}
