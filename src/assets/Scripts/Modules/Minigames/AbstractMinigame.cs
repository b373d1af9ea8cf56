/*
 * Base for minigames run by a host. Start stores the host, calls the subclass's OnStart, starts a
 * 30-second hint timer and shows the minigame UI. Setting JobsDone stops that timer and reports
 * whether all jobs are done. Cleanup stops the timer, disposes registered bus subscriptions, hides
 * the UI and calls OnCleanup. Accelerate defers to the host, which calls OnAccelerateConfirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames {
    public abstract class AbstractMinigame : IMinigame {
        public abstract MinigameType Type { get; }

        protected IMessageBus _bus;
        IMinigameHost _host;
        List<MessageSubscriptionToken> _tokens;
        private Coroutine _timerCoroutine;
        /// <summary>
        /// Entities still to be found. FindNext focuses the last one in the list.
        /// </summary>
        private List<GameEntity> _toFind = new List<GameEntity>();

        private int _jobsDone;

        private ICoroutineStarter _coroutineStarter;

        /// <summary>
        /// Invoked with true when JobsDone equals TotalJobs.
        /// </summary>
        [CanBeNull]
        public event MinigameProgressChanged OnProgressChanged;

        public AbstractMinigame(IMessageBus messageBus, ICoroutineStarter coroutineStarter) {
            this._bus = messageBus;
            this._coroutineStarter = coroutineStarter;
        }

        public int JobsDone {
            get { return _jobsDone; }
            set {
                _jobsDone = value;

                if(this._coroutineStarter != null) {
                    // Any progress cancels the pending hint, so the hint appears only after 30
                    // seconds without a job done.
                    _coroutineStarter.StopCoroutine(this._timerCoroutine);
                }

                // For example, with TotalJobs 5, setting JobsDone to 5 passes true, and 4 passes
                // false.
                this.OnProgressChanged?.Invoke(JobsDone == TotalJobs);
            }
        }

        public int TotalJobs { get; set; }

        protected List<GameEntity> ToFind { get => _toFind; set => _toFind = value; }

        public Vector3 ProgressEffectTarget { get; set; }

        public void Start(IMinigameHost host) {
            _host = host;
            OnStart();

            // Started after OnStart so subclass setup runs first. The handle is kept for
            // cancelling.
            this._timerCoroutine = this._coroutineStarter.StartCoroutine(this.TimerEvent());

            this._bus.Publish(new ToggleMinigameUIMessage(this, true));
        }

        IEnumerator TimerEvent() {
            yield return new WaitForSeconds(30);
            // The hint key embeds the lowercased type name, so each minigame type needs its own
            // localization entry.
            this._bus.Publish(new ShowMinigameTextMessage(this, Loca.Get("friend_text_minigame_hint_"+ this.Type.ToString().ToLower())));
            yield break;
        }

        protected abstract void OnStart();

        /// <summary>
        /// Tokens collected here are disposed in Cleanup. The list is created on first use.
        /// </summary>
        protected void AddSubscriptionForCleanup(MessageSubscriptionToken token) {
            if(this._tokens == null) {
                this._tokens = new List<MessageSubscriptionToken>();
            }
            this._tokens.Add(token);
        }

        public void Accelerate() {
            // Confirmation is asynchronous from the minigame's view, and the subclass reacts in
            // OnAccelerateConfirmed.
            _host.Accelerate(OnAccelerateConfirmed);
        }

        public void Cleanup() {
            if(this._coroutineStarter != null) {
                _coroutineStarter.StopCoroutine(this._timerCoroutine);
            }
            
            if(this._tokens != null) {
                foreach(MessageSubscriptionToken token in this._tokens) {
                    token.Dispose();
                }
                // Cleared after disposal so a repeated Cleanup does not dispose the same tokens
                // again.
                this._tokens.Clear();
            }
            
            this._bus.Publish(new ToggleMinigameUIMessage(this, false));
            OnCleanup();
        }

        public void FindNext() {
            if(this.ToFind != null) {
                int size = this.ToFind.Count;
                if(size > 0) {
                    // Focuses the cell of the last entry. The list is not changed here.
                    this._bus.Publish(new FocusMessage(this.ToFind[size - 1].Spatial.Cell, this, true));
                }
            }
        }

        public abstract bool ValidateConditions();

        protected abstract void OnAccelerateConfirmed();

        protected abstract void OnCleanup();
    }
}
