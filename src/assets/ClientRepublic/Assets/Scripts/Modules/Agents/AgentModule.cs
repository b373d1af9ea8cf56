/*
 * Entity module that drives an agent by running behaviour jobs one at a time. Behaviours are
 * grouped by named state, and only the current state's list is used. Each Advance call updates the
 * current job until it reports done and then stops it. When the agent is idle and not waiting on
 * interaction, it starts the next queued job, or, if the queue is empty, asks the behaviours in
 * order to fill the queue. Context menu hooks pause and resume the current job, and Dispose or
 * renderer de-init cancel it and clear the queue.
 */
namespace GalsaNia.Quatatia.Modules.Agents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Modules.Sound;
    using GalsaNia.Quatatia.Modules.Sound.Scripts;
    using GalsaNia.Quatatia.Park.EntityModules;

    using UnityEngine;

    public class AgentModule : IGameEntityModule, IContextMenuVisibilityHandler, System.IDisposable, IGameEntityStateListener, IRenderListenerModule
    {
        #region Constants

        public const string STATE_DEFAULT = "default";

        #endregion

        #region Static Fields

        /// <summary>
        /// Raised in the constructor and lowered only in the finalizer, so it counts instances not
        /// yet finalized, not those merely disposed.
        /// </summary>
        public static int InstanceCount = 0;

        #endregion

        #region Fields

        /// <summary>
        /// Maps a state name to its behaviour list. The constructor creates the default entry, and
        /// AddBehaviour creates others on demand.
        /// </summary>
        private Dictionary<string, List<IAgentBehaviour>> _behaviours;

        private readonly Queue<IBehaviourJob> _behaviourJobs = new Queue<IBehaviourJob>();

        private IBehaviourJob _currentJob;

        private string _state = STATE_DEFAULT;

        private GameEntity _owner;

        public IAgentController Controller;

        public IAudioSource SoundSource;

        /// <summary>
        /// While set, no new job is started or queue fill is requested, but a running job still
        /// receives Update calls in Advance.
        /// </summary>
        private bool _waitingForInteraction;

        /// <summary>
        /// Time gathered since behaviours were last asked to fill the queue; it is passed to
        /// FillQueue and then zeroed.
        /// </summary>
        private float _passedTime;

        /// <summary>
        /// Once set by Dispose, the Owner setter stops passing the owner on to behaviours.
        /// </summary>
        private bool _disposed;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The cast makes this call resolve to the IEnumerable overload instead of calling this
        /// constructor again.
        /// </summary>
        public AgentModule(params IAgentBehaviour[] behaviours) : this((IEnumerable<IAgentBehaviour>)behaviours)
        {
        }

        public AgentModule(IEnumerable<IAgentBehaviour> behaviours)
        {
            // The behaviours are copied into a new list under the default state.
            this._behaviours = new Dictionary<string, List<IAgentBehaviour>> { { STATE_DEFAULT, new List<IAgentBehaviour>(behaviours) } };
            InstanceCount++;
            this._disposed = false;
        }

        /// <summary>
        /// Returns the live queue, so callers can enqueue or inspect jobs directly.
        /// </summary>
        public Queue<IBehaviourJob> BehaviourJobs
        {
            get { return this._behaviourJobs; }
        }

        public IBehaviourJob CurrentJob
        {
            get
            {
                return this._currentJob;
            }
        }

        /// <summary>
        /// Always false here, so this module never asks to be culled unless a subclass overrides
        /// it.
        /// </summary>
        public virtual bool ShouldCull(Plane[] planes)
        {
            return false;
        }

        #endregion

        #region Public Properties

        public IEnumerable<IAgentBehaviour> Behaviours
        {
            get
            {
                // This indexer needs the current state to exist in the dictionary, which is no
                // longer true after Dispose clears it.
                return this._behaviours[this._state];
            }
        }

        public GameEntity Owner
        {
            get
            {
                return this._owner;
            }

            set
            {
                this._owner = value;

                if (!this._disposed)
                {
                    // Only behaviours of the current state that also implement IGameEntityModule
                    // receive the owner; behaviours added later or held under other states do not.
                    foreach (var module in this._behaviours[this._state].OfType<IGameEntityModule>())
                    {
                        module.Owner = value;
                    }
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// An unknown state throws, and the current state returns at once. A real change flags the
        /// running job as forced done but leaves queued jobs in place.
        /// </summary>
        public void SetState(string state)
        {
            if (!this._behaviours.ContainsKey(state))
            {
                throw new Exception($"State: {state} not found!");
            }

            if (this._state == state)
            {
                return;
            }

            this._state = state;

            this.CancelCurrentJob();
        }

        /// <summary>
        /// Returns the first behaviour of the current state that is assignable to T, or default(T),
        /// which is null for reference types, when none is.
        /// </summary>
        public T GetBehaviour<T>()
        {
            foreach (var behaviour in this._behaviours[this._state])
            {
                if (typeof(T).IsInstanceOfType(behaviour))
                {
                    return (T)behaviour;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Duplicates are not checked, so the same behaviour can be added twice to a state.
        /// </summary>
        public void AddBehaviour(IAgentBehaviour behaviour, string state = STATE_DEFAULT)
        {
            if (!this._behaviours.ContainsKey(state))
            {
                this._behaviours.Add(state, new List<IAgentBehaviour>());
            }

            this._behaviours[state].Add(behaviour);
        }

        ~AgentModule()
        {
            InstanceCount--;
        }
        #endregion

        /// <summary>
        /// Cancelling only flags the running job, and the new job joins the end of the queue, so it
        /// runs after any jobs already waiting.
        /// </summary>
        public void AddBehaviourJob(IBehaviourJob job, bool cancelCurrentJob = false)
        {
            if (cancelCurrentJob)
            {
                CancelCurrentJob();
            }
            _behaviourJobs.Enqueue(job);
        }

        /// <summary>
        /// Matching uses IsInstanceOfType, so a subclass or implementing type of the given type
        /// also counts.
        /// </summary>
        public bool ContainsJob(Type type)
        {
            if (_currentJob != null && type.IsInstanceOfType(_currentJob))
            {
                return true;
            }

            if (_behaviourJobs.Count > 0 && _behaviourJobs.Any(b => type.IsInstanceOfType(b)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stop is not called here; Advance calls it and clears the job once the job's IsDone
        /// returns true.
        /// </summary>
        public void CancelCurrentJob()
        {
            if (this._currentJob != null)
            {
                this._currentJob.DoneForced = true;
            }
        }

        public bool HasActiveJob
        {
            get
            {
                return this._currentJob != null;
            }
        }

        public void PlaySound(string soundName)
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(soundName, this.SoundSource, false, false);
        }

        /// <summary>
        /// The int overload of Random.Range excludes its maximum, so any index from 0 to Length
        /// minus one can be picked; the array needs at least one name.
        /// </summary>
        public void PlaySounds(string[] soundNames)
        {
            var index = UnityEngine.Random.Range(0, soundNames.Length);

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(soundNames[index], this.SoundSource, false, false);
        }

        public void Advance(float dtime)
        {
            // Until the controller exists and reports initialized, nothing runs and no time is
            // gathered.
            if (this.Controller == null || !this.Controller.Initialized)
            {
                return;
            }

            this._passedTime += dtime;
            // A job that is found done is stopped and cleared here, so the block below can start
            // the next one in the same call.
            if (this._currentJob != null)
            {
                if (!this._currentJob.IsDone(this.Owner, this.Controller))
                {
                    this._currentJob.Update(this.Owner, this.Controller, dtime);
                }
                else
                {
                    this._currentJob.Stop(this.Owner, this.Controller);
                    this._currentJob = null;
                }
            }

            // Without an owner, no job is started and no queue fill is requested.
            if (this.Owner != null && this._currentJob == null)
            {
                if (!this._waitingForInteraction)
                {
                    if (this._behaviourJobs.Count > 0)
                    {
                        this._currentJob = this._behaviourJobs.Dequeue();
                        // A job already marked as started is not started again.
                        if (!this._currentJob.JobStarted)
                        {
                            this._currentJob.Start(this.Owner, this.Controller);
                        }
                    }
                    else
                    {
                        // Behaviours are asked in list order, and the first one that puts anything
                        // in the queue has its time reset while later ones are skipped. The filled
                        // job starts on the next Advance call.
                        for (var i = 0; i < this._behaviours[this._state].Count; i++)
                        {
                            this._behaviours[this._state][i].FillQueue(this._behaviourJobs, this.Owner, this._passedTime, this.Controller);

                            if (this._behaviourJobs.Count > 0)
                            {
                                this._behaviours[this._state][i].ResetTime();
                                break;
                            }
                        }

                        // Passed time is zeroed after every fill request, even when no behaviour
                        // queued a job.
                        this._passedTime = 0;
                    }
                }
            }
        }

        public void WaitForInteraction(bool waiting = true)
        {
            this._waitingForInteraction = waiting;
            if (waiting)
            {
                this.PauseCurrentJob();
            }
            else
            {
                this.ResumeCurrentJob();
            }
        }

        private void PauseCurrentJob()
        {
            // Jobs that are not pausable keep running while the agent waits.
            var pausableJob = this._currentJob as IPausableBehaviourJob;
            if (pausableJob != null)
            {
                pausableJob.Pause(this.Owner, this.Controller);
            }
        }

        private void ResumeCurrentJob()
        {
            var pausableJob = this._currentJob as IPausableBehaviourJob;
            if (pausableJob != null)
            {
                pausableJob.Resume(this.Owner, this.Controller);
            }
        }

        /// <summary>
        /// Opening the context menu pauses the agent, and closing it lets it continue.
        /// </summary>
        public void OnContextMenuPreOpen()
        {
            this.WaitForInteraction(true);
        }

        public void OnContextMenuOpened()
        {
        }

        public void OnContextMenuClosed()
        {
            this.WaitForInteraction(false);
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            // Entering the Reserved state stops the running job at once, unlike CancelCurrentJob,
            // while queued jobs stay.
            if (newState == GameEntityState.Reserved)
            {
                if (this._currentJob != null)
                {
                    this._currentJob.Stop(this.Owner, this.Controller);
                    this._currentJob = null;
                }
            }
        }

        /// <summary>
        /// The current job is only flagged, not stopped. The queue and all behaviour lists are
        /// emptied, and _disposed blocks later owner propagation.
        /// </summary>
        public void Dispose()
        {
            this.CancelCurrentJob();
            this._behaviourJobs.Clear();
            this._behaviours.Clear();
            this._disposed = true;
        }

        public void OnRendererInit()
        {
        }

        /// <summary>
        /// Behaviours are kept here, so the agent can fill its queue again after the renderer comes
        /// back.
        /// </summary>
        public void OnRendererDeInit()
        {
            this.CancelCurrentJob();
            this._behaviourJobs.Clear();
        }
    }
}
