/*
 * Tracks whether an entity can be reached from the park entrance and shows a red attention pin
 * when it cannot. Path network changes, the Running state, finished construction and deformation
 * all trigger CheckForConnection, which sets a local flag and the pin. The stored connection data
 * is only brought in line during UpdateSimulation, which runs a connection-changed command when
 * the entity is Running and the flag differs from the data. Dispose removes the network-change
 * callback registered in the constructor.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Tips.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using System.Collections.Generic;
using System;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class PathNetworkConnectionModule : IGameEntityModule, ISpatialStateListener, IGameEntityStateListener, IPinActionHandler, IDisposable, ISimulationListener, IConstructionStateListener
    {
        private IMessageBus _messageBus;
        private PathManager _pathManager;
        private PinModule _pinModule;
        private IPathConnectorData _connectionData;
        
        private bool _connected;
        private GameEntityState _currentState;

        /// <summary>
        /// Each module instance has its own pin config object, which CommitPinAction compares by
        /// reference.
        /// </summary>
        private readonly PinConfig NOT_CONNECTED_PIN = new PinConfig("pathnetwork_not_connected_pin", PinBaseType.StandardPin, float.PositiveInfinity)
        {
            OffsetY = 100,
            IconName = "icon_attention",
            Depth = 2,
            PinBaseType = PinBaseType.RedPin,
            RemoveOnClick = false
        };

        public PathNetworkConnectionModule(IPathConnectorData connectionData, IMessageBus bus, PathManager pathManager, PinModule pinModule)
        {
            _messageBus = bus;
            _pathManager = pathManager;
            _connectionData = connectionData;
            // Starts from the stored state, so CheckStatus sees no difference until a check
            // changes the flag.
            _connected = connectionData.ConnectedToEntrance;
            _pathManager.RegisterForPathNetworkChanges(CheckForConnection);
            _pinModule = pinModule;
        }

        public GameEntity Owner { get; set; }

        #region IPathConnectorModule implementation

        /// <summary>
        /// For all action spots, try to find a path to the entrance
        /// If the path is found, the entity is connected
        /// Otherwise it is not connected.
        /// </summary>
        public void CheckForConnection()
        {
            // Nothing is checked before the path manager is initialized, and the flag and pin keep
            // their previous state.
            if (!_pathManager.Initialized)
            {
                return;
            }

            IEnumerable<IActionSpot> actionSpots = Owner.GetModule<IActionSpotProviderModule>().ActionSpots;
            if (actionSpots == null)
            {
                return;
            }

            bool pathPossible = false;
            NavRect targetRect = null;

            foreach (var o in actionSpots)
            {
                // Each spot's cell is mapped to its rect and searched from the entrance. Spots
                // with no rect are skipped, and the first reachable spot ends the loop.
                targetRect = _pathManager.GetNavRectContainingCell(o.Cell);
                if (targetRect != null && new PathFinder().FindPath(_pathManager.ParkEntrance, targetRect))
                {
                    pathPossible = true;
                    break;
                }
            }

            if (pathPossible)
            {
                // The rect found above is searched once more with a new finder, and that result
                // sets the state.
                PathFinder finder = new PathFinder();

                if (finder.FindPath(_pathManager.ParkEntrance, targetRect))
                {
                    ToggleConnected(true);
                }
                else
                {
                    ToggleConnected(false);
                }
            }
            else
            {
                ToggleConnected(false);
            }
        }

        /// <summary>
        /// Toggles the connection state
        /// </summary>
        /// <param name="connected">If set to <c>true</c> connected.</param>
        void ToggleConnected(bool connected)
        {
            // Only the pin and the local flag change here. The stored data follows later in
            // CheckStatus.
            if (connected)
            {
                _pinModule.HidePin(NOT_CONNECTED_PIN);
            }
            else
            {
                _pinModule.ShowPin(NOT_CONNECTED_PIN);
            }

            _connected = connected;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get
            {
                // Reads the stored data, so it can lag behind the local flag until the next
                // simulation update.
                return _connectionData.ConnectedToEntrance;
            }
        }

        #endregion

        #region IGameEntityModule implementation

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            if (newState == GameEntityState.Running)
            {
                CheckForConnection();
            }

            // The pin is hidden while the entity is under construction. The next Running
            // transition rechecks and may show it again.
            if (newState == GameEntityState.Constructing)
            {
                _pinModule.HidePin(NOT_CONNECTED_PIN);
            }

            _currentState = newState;
        }

        public void Dispose()
        {
            _pathManager.UnregisterForPathNetworkChanges(CheckForConnection);
        }

        #endregion

        #region Pin interaction

        public void CommitPinAction(PinConfig pinConfig)
        {
            if (pinConfig == NOT_CONNECTED_PIN)
            {
                // Tapping the pin publishes a tip message rather than acting on the entity.
                _messageBus.Publish(new ShowTipMessage(this, "tip_grounds"));
            }
        }

        private void StartPlacementMode()
        {
            Owner.GetModule<EntityPlacementModule>().StartPlacementMode();
        }

        #endregion

        #region ISimulationListener

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            CheckStatus();
        }

        /// <summary>
        /// Checks the status of this entity's PathNetworkConnection and updates _connectionData if necessary.
        /// </summary>
        private void CheckStatus()
        {
            // XOR is true only when the flag and the data differ, for example flag true and data
            // false. The command receives the flag as the new value.
            if(_currentState == GameEntityState.Running && _connected ^ _connectionData.ConnectedToEntrance )
            {
                //We are currently in the running state and the internal state doesn't match the data-state
                PathConnectionChangedCommand cmd = new PathConnectionChangedCommand(_connectionData, _connected, Owner);
                cmd.Execute();
            }
        }

        #endregion

        #region ISpatialStateListener implementation

        public void OnSpatialMoved(Cell old, Cell newCell, IEnumerable<Cell> oldOccupiedCells)
        {
        }

        public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
        {
        }

        /// <summary>
        /// Only deformation triggers a check here; moves and rotations leave the state as it is.
        /// </summary>
        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            CheckForConnection();
        }

        #endregion

        #region IConstructionStateListener implementation

        public void OnConstructionStarted()
        {
        }

        public void OnConstructionFinished()
        {
            CheckForConnection();
        }

        #endregion
    }
}
