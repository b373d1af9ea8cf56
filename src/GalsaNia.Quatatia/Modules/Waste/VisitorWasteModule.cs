using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Waste
{
    /// <summary>
    /// A visitor's waste: while in the park the visitor takes one piece (100) of the park's pending
    /// waste and carries it until it is dropped into a bin or on the path.
    /// </summary>
    public class VisitorWasteModule : IGameEntityModule, ISimulationListener, IDisposable
    {
        private readonly PinConfig WASTE_BUBBLE = new PinConfig("waste_bubble", PinBaseType.SpeechBubble, 3f) { IconName = "kehrschaufel", RemoveOnClick = false, OffsetY = 180, Depth = 3 };

        private readonly IWasteManager _wasteManager;
        private readonly PinModule _pinModule;
        private bool _hasWaste;

        public VisitorWasteModule(IWasteManager wasteManager, PinModule pinModule)
        {
            _wasteManager = wasteManager;
            _pinModule = pinModule;
        }

        public GameEntity Owner { get; set; }

        public bool HasWaste()
        {
            return _hasWaste;
        }

        /// <summary>The carried waste left the visitor (into a bin or onto the path).</summary>
        public void WasteDropped()
        {
            if (!_hasWaste)
            {
                return;
            }
            _hasWaste = false;
            _wasteManager.DropPendingWaste();
        }

        /// <summary>No bin was found: the waste is left on the visitor's cell.</summary>
        public void DropWasteOnPath()
        {
            if (_hasWaste)
            {
                new DropWasteCommand(this, _wasteManager).Execute();
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            if (_hasWaste || Owner == null || Owner.Spatial == null || !Owner.Spatial.Cell.InPark())
            {
                return;
            }
            if (_wasteManager.HasWaste())
            {
                _wasteManager.ReserveWaste();
                _hasWaste = true;
                if (_pinModule != null)
                {
                    _pinModule.ShowPin(WASTE_BUBBLE);
                }
            }
        }

        public void Dispose()
        {
            if (_hasWaste)
            {
                _hasWaste = false;
                _wasteManager.FreeReservedWaste();
            }
        }
    }
}
