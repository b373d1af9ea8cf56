/*
 * Drives the park's timed simulation. Once started, it updates all registered listeners and
 * publishes a GameTickMessage every 3 seconds. About every 65 seconds it runs an
 * UpdateParkSimulationCommand on the main park state, advances every listener with that state and
 * publishes a SimTickMessage. Listeners are the ISimulationListener modules of entities, added and
 * removed as entity messages arrive. Ticking starts only after two start-up messages have arrived,
 * and refreshes are held back while a park switch is in progress.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using Assets.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Park
{
    public class ParkSimulator : InitializableService, IUpdatable
    {
        ParkState _mainParkState;
        ParkState _dailyParkState;

		private readonly IInstanceManager _instanceManager;

        float _gameTickDelta;
        float _simTickDelta;

        /// <summary>
        /// This is a set, so a module registered twice is stored and updated only once.
        /// </summary>
        HashSet<ISimulationListener> _simulationListeners;

		/// <summary>
		/// _initialized records that the first of the two start-up messages has arrived;
		/// _completelyInitialized, set on the second, is what lets TimedUpdate tick.
		/// </summary>
		bool _initialized = false;
		bool _completelyInitialized = false;

        /// <summary>
        /// True between ParkSwitchStartedMessage and ParkSwitchedMessage; refreshes return early
        /// while it is set.
        /// </summary>
        bool _switching = false;

        public ParkSimulator(IMessageBus messageBus, IInstanceManager instanceManager) : base(messageBus)
        {
			_instanceManager = instanceManager;

            _switching = false;
            _mainParkState = new ParkState();
            _dailyParkState = new ParkState();
            _simulationListeners = new HashSet<ISimulationListener>();
        }

        public override int PriorityNum {
            get {
                return 2;
            }
        }

        public float TimeSinceLastTick
        {
            get
            {
                return _simTickDelta;
            }
        }

		#region Main Methods

		protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved));
            AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(OnEntityAdded));
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));

			AddSubscribtionForCleanup(_bus.Subscribe<CompleteParkHandledMessage>(OnParkInitialized));

            AddSubscribtionForCleanup(_bus.Subscribe<ParkSwitchStartedMessage>(OnParkSwitching));
            AddSubscribtionForCleanup(_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched));

            IsInitializedSelf = true;
        }

        void OnParkSwitched(ParkSwitchedMessage obj)
        {
            _switching = false;
        }

        void OnParkSwitching(ParkSwitchStartedMessage obj)
        {
            _switching = true;
        }

        protected override void DeInitializeSelf()
        {
			_initialized = false;
			_completelyInitialized = false;

            // Resetting the timers and flags means a later re-initialization needs both start-up
            // messages again before ticking resumes.
            _simTickDelta = 0;
            _gameTickDelta = 0;
            _switching = false;
        }

		private void OnAllInitialized(AllInitializedMessage message)
		{
			// Whichever of AllInitializedMessage and CompleteParkHandledMessage arrives first only
			// sets _initialized; the second one runs the first refresh and enables ticking.
			if(_initialized)
			{
				RefreshMainParkSimulation();
				_completelyInitialized = true;
			}

			_initialized = true;
		}

        private void OnParkReceived(ParkMessage msg)
        {
			// Only the player's own park writes the main state's last tick and update time;
			// messages for other parks leave them as they were.
			if (true == _instanceManager.Current.IsOwn)
            {
                _mainParkState.LastSimTick = msg.Park.last_sim_tick;
                _mainParkState.LastSimUpdate = msg.Park.last_sim_update;
            }
        }

		private void OnParkInitialized(CompleteParkHandledMessage msg)
		{
			// Here the second message completes start-up only when the current instance is the
			// player's own park; otherwise it just sets _initialized.
			if(_initialized && true == _instanceManager.Current.IsOwn)
			{
				RefreshMainParkSimulation();
				_completelyInitialized = true;
			}

			_initialized = true;
		}

        private void OnGameResumed(GameResumedMessage msg)
        {
			// Setting the timer to 60 rather than 0 makes the next refresh fire after about 5 more
			// seconds of ticking.
			if(IsInitialized == true)
				_simTickDelta = 60f;
        }

		#endregion

		#region Public Methods


		public void RegisterSimulationListener(ISimulationListener module)
        {
            _simulationListeners.Add(module);
        }

        public void DeregisterSimulationListener(ISimulationListener module)
        {
            _simulationListeners.Remove(module);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool SimTickPaused { get; set; }

		public bool TimedUpdate(float dtime)
        {
			// While paused or not fully initialized, neither timer accumulates, so no ticks are
			// owed afterwards.
			if(_completelyInitialized && !SimTickPaused) 
			{
                _gameTickDelta += dtime;
                _simTickDelta += dtime;

                if (_gameTickDelta >= 3f)
                {
                    GameTick();
                    // Subtracting keeps the remainder, so a 3.5-second delta fires one tick and
                    // leaves 0.5. At most one game tick runs per call: a 7-second delta fires once
                    // and leaves 4 for the next call.
                    _gameTickDelta -= 3f;
                }
                // _simTickDelta is reset to 0 only inside RefreshMainParkSimulation. While a
                // switch blocks the refresh, the value stays at or above 65 and the refresh is
                // retried on every call until the switch ends.
                if (_simTickDelta >= 65f)
                {
                    RefreshMainParkSimulation();
                }
            }
            return true;
        }

        public bool OnFixedUpdate(float dtime)
        {
            return true;
        }

        public ParkState GetCurrentParkState()
        {
            return _mainParkState;
        }

        #endregion

        #region Private Methods

        void GameTick()
        {
            UpdateSimulationListeners();
            _bus.Publish(new GameTickMessage(this));
        }

		void RefreshMainParkSimulation()
        {
            if (true == _switching)
            {
                return;
            }

            _simTickDelta = 0;
			ParkState simulatingParkState = _mainParkState;

            // The same main state instance is passed to the command, to the listeners and to the
            // SimTickMessage.
            UpdateParkSimulationCommand updateParkSimulationCommand = new UpdateParkSimulationCommand(simulatingParkState);
            updateParkSimulationCommand.Execute();

            UpdateParkState(simulatingParkState);

            _bus.Publish(new SimTickMessage(this, simulatingParkState));
        }

        void UpdateParkState(ParkState currentState)
        {
            AdvanceSimulationListeners(currentState);
            IsInitializedSelf = true;
        }

        void onError(WebError error)
        {
        }

        void OnEntityAdded(EntitiesAddedMessage message)
        {
            foreach (GameEntity entity in message.Entities)
            {
                var modules = entity.GetModules<ISimulationListener>();
                foreach (ISimulationListener module in modules)
                {
                    RegisterSimulationListener(module);
                }
            }
        }

        void OnEntityRemoved(EntitiesRemovedMessage message)
        {
            foreach (GameEntity entity in message.Entities)
            {
                var modules = entity.GetModules<ISimulationListener>();
                foreach (ISimulationListener module in modules)
                {
                    DeregisterSimulationListener(module);
                }
            }
        }

        void UpdateSimulationListeners()
        {
            // A listener must not register or deregister listeners from within UpdateSimulation,
            // because changing the HashSet during this foreach throws InvalidOperationException.
            foreach (ISimulationListener l in _simulationListeners)
            {
                l.UpdateSimulation();
            }
        }

        void AdvanceSimulationListeners(ParkState state)
        {
            foreach (ISimulationListener l in _simulationListeners)
            {
                l.AdvanceSimulation(state);
            }
        }

        #endregion
    }
}
