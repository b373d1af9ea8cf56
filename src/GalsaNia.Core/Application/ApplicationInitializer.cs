using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Initializes the registered initializables stage by stage: those of the lowest priority first, the next
    /// priority once all of the previous ones are initialized (an initializable may finish later, when its data
    /// has arrived; the initializer checks again on every update). Within a stage, one is initialized once its
    /// dependencies are. When all are initialized <see cref="AllInitializedMessage"/> is published, once per
    /// <see cref="InitializeAll"/>. A <see cref="DeInitializeApplicationMessage"/> de-initializes them all (highest
    /// priority first), so that the next <see cref="InitializeAll"/> brings them up afresh.
    /// </summary>
    public class ApplicationInitializer : IInitializer, IUpdatable
    {
        private sealed class Entry
        {
            public IInitializable Initializable;
            public int Priority;
            public int Order;
            public bool Started;
        }

        private enum State
        {
            Idle,
            Running,
            Done
        }

        private readonly IMessageBus _bus;
        private readonly List<Entry> _entries = new List<Entry>();
        private State _state = State.Idle;
        private bool _advancing;
        private bool _advanceAgain;

        public ApplicationInitializer(IMessageBus bus, IUpdater updater)
        {
            _bus = bus;
            _bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication);
            SetUpdater(updater);
        }

        public bool IsInitialized
        {
            get { return _state == State.Done; }
        }

        /// <summary>
        /// Registers an initializable; <paramref name="priority"/> is added to its own PriorityNum.
        /// One registered while the application is (being) initialized is brought up as well.
        /// </summary>
        public void RegisterInitializable(IInitializable initializable, int priority)
        {
            if (initializable == null || _entries.Any(e => e.Initializable == initializable))
            {
                return;
            }
            _entries.Add(new Entry
            {
                Initializable = initializable,
                Priority = initializable.PriorityNum + priority,
                Order = _entries.Count
            });
            Advance();
        }

        public void InitializeAll()
        {
            if (_state != State.Idle)
            {
                return;
            }
            _state = State.Running;
            Advance();
        }

        public void SetUpdater(IUpdater updater)
        {
            if (updater != null)
            {
                updater.AddUpdatable(this);
            }
        }

        public bool TimedUpdate(float dtime)
        {
            Advance();
            return true;
        }

        private void Advance()
        {
            if (_state == State.Idle)
            {
                return;
            }
            if (_advancing)
            {
                _advanceAgain = true;
                return;
            }
            _advancing = true;
            try
            {
                do
                {
                    _advanceAgain = false;
                    if (AdvanceStages() && _state == State.Running)
                    {
                        _state = State.Done;
                        _bus.Publish(new AllInitializedMessage(this));
                    }
                }
                while (_advanceAgain && _state != State.Idle);
            }
            finally
            {
                _advancing = false;
            }
        }

        /// <summary>
        /// Initializes what can be, stage by stage; true when every initializable is initialized.
        /// </summary>
        private bool AdvanceStages()
        {
            foreach (IGrouping<int, Entry> stage in _entries.ToArray().OrderBy(e => e.Priority).ThenBy(e => e.Order).GroupBy(e => e.Priority))
            {
                bool progress = true;
                while (progress && _state != State.Idle)
                {
                    progress = false;
                    foreach (Entry entry in stage)
                    {
                        if (!entry.Started && DependenciesInitialized(entry.Initializable))
                        {
                            entry.Started = true;
                            progress = true;
                            try
                            {
                                entry.Initializable.Initialize();
                            }
                            catch (Exception e)
                            {
                                UnityEngine.Debug.LogException(e);
                            }
                        }
                    }
                }
                if (_state == State.Idle || !stage.All(e => e.Initializable.IsInitialized))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool DependenciesInitialized(IInitializable initializable)
        {
            IInitializableService service = initializable as IInitializableService;
            return service == null || service.DependenciesInitialized;
        }

        private void OnDeInitializeApplication(DeInitializeApplicationMessage message)
        {
            _state = State.Idle;
            foreach (Entry entry in _entries.OrderByDescending(e => e.Priority).ThenByDescending(e => e.Order).ToArray())
            {
                if (entry.Started)
                {
                    entry.Started = false;
                    try
                    {
                        entry.Initializable.DeInitialize();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
        }
    }
}
