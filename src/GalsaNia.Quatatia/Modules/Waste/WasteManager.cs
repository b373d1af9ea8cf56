using System;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Waste
{
    /// <summary>
    /// Keeps the park's waste. The simulation makes waste pending (100 per piece, from the visitors
    /// per minute); visitors reserve a piece each and drop it into a bin or onto the path. Waste lying
    /// on the paths is counted as spawned until collected. After an absence the simulation's waste goes
    /// into the bins first and the rest is spawned on the paths.
    /// </summary>
    public class WasteManager : InitializableService, IWasteManager
    {
        public const int WASTE_PER_PIECE = 100;

        private readonly IVisitorManager _visitorManager;
        private readonly IInstanceManager _instanceManager;
        private float _pendingWaste;
        private float _reservedWaste;
        private int _spawnedWaste;
        private bool _parkReceived;

        public WasteManager(IMessageBus messageBus, IVisitorManager visitorManager, IInstanceManager instanceManager) : base(messageBus)
        {
            _visitorManager = visitorManager;
            _instanceManager = instanceManager;
        }

        public float PendingWaste { get { return _pendingWaste; } }

        public float ReservedWaste { get { return _reservedWaste; } }

        /// <summary>The waste lying on the paths.</summary>
        public int SpawnedWaste { get { return _spawnedWaste; } }

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimulationTick));
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _pendingWaste = 0;
            _reservedWaste = 0;
            _spawnedWaste = 0;
            _parkReceived = false;
        }

        /// <summary>Whether a piece of pending waste is left that no visitor carries yet.</summary>
        public bool HasWaste()
        {
            return _pendingWaste - _reservedWaste >= WASTE_PER_PIECE;
        }

        public void ReserveWaste()
        {
            _reservedWaste = Math.Min(_reservedWaste + WASTE_PER_PIECE, _pendingWaste);
        }

        public void FreeReservedWaste()
        {
            _reservedWaste = Math.Max(0, _reservedWaste - WASTE_PER_PIECE);
        }

        /// <summary>A visitor dropped the piece it carried: it is no longer pending.</summary>
        public void DropPendingWaste()
        {
            FreeReservedWaste();
            _pendingWaste = Math.Max(0, _pendingWaste - WASTE_PER_PIECE);
        }

        /// <summary>Puts as many whole pieces of the amount as fit into the bins of the main park; returns the amount put.</summary>
        public int DistributeWasteToBins(int amountToDistribute)
        {
            var distributed = 0;
            if (_instanceManager == null || _instanceManager.Main == null || _instanceManager.Main.EntityManager == null)
            {
                return distributed;
            }
            var bins = _instanceManager.Main.EntityManager.GetEntities()
                .Select(each => each.GetModule<WasteBinModule>())
                .Where(each => each != null)
                .ToList();
            foreach (var bin in bins)
            {
                while (amountToDistribute - distributed >= WASTE_PER_PIECE && bin.HasSpace)
                {
                    bin.CurrentWaste += 1;
                    distributed += WASTE_PER_PIECE;
                }
            }
            return distributed;
        }

        public void WasteSpawned(int amount = WASTE_PER_PIECE)
        {
            _spawnedWaste += amount;
        }

        public void WasteRemoved(int amount = WASTE_PER_PIECE)
        {
            _spawnedWaste = Math.Max(0, _spawnedWaste - amount);
        }

        private void OnParkReceived(ParkMessage msg)
        {
            if (_parkReceived || msg.Park == null)
            {
                return;
            }
            _parkReceived = true;
            _pendingWaste = msg.Park.PendingWaste;
        }

        private void OnSimulationTick(SimTickMessage msg)
        {
            var data = msg.ParkState == null ? null : msg.ParkState.ParkStateData;
            if (data == null)
            {
                return;
            }
            AddSimulatedWaste(data, _visitorManager.CurrentVisitors);
            if (data.WasteToSpawn >= WASTE_PER_PIECE)
            {
                new DropWasteCommand((int)data.WasteToSpawn, this).Execute();
            }
        }

        /// <summary>Makes the waste of one simulation step pending, at most one piece per visitor.</summary>
        public void AddSimulatedWaste(ParkStateData data, int currentVisitors)
        {
            if (data.NewPendingWaste >= 0)
            {
                _pendingWaste = data.NewPendingWaste;
                _reservedWaste = Math.Min(_reservedWaste, _pendingWaste);
            }
            var cap = Math.Max(_pendingWaste, currentVisitors * (float)WASTE_PER_PIECE);
            _pendingWaste = Math.Min(_pendingWaste + data.WasteIncreasePerVisitor * currentVisitors, cap);
        }
    }
}
