/*
 * Runs a visitor's wait at a store spot as a behaviour job. It turns the agent toward the spot,
 * plays random idle animations back to back, and finishes once the buy duration has passed and the
 * current animation has ended. Stopping frees the spot and runs the completion callback. If the
 * spot was already occupied when the job was created, the job is done at once and Stop does
 * nothing.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Buildings.Stores {

    public class BuyAtStoreJob : IBehaviourJob {

        private StoreModule _store;
        private StoreActionSpot _actionSpot;
        private float _passedTime;
        private bool _actionRunning;
        private int _watchTime;
        private bool _happy;
        private System.Action _onDone;
        
        public BuyAtStoreJob(StoreModule store, StoreActionSpot actionSpot, int duration, System.Action onDone)
        {
            _store = store;
            _actionSpot = actionSpot;
            _onDone = onDone;
            _watchTime = duration;

            // An already occupied spot makes the job finish immediately and keeps Stop from
            // releasing the spot or firing onDone.
            if (actionSpot.Occupied) {
                DoneForced = true;
            } else {
                DoneForced = false;
            }
        }

        public bool DoneForced { get; set; }
        public bool JobStarted { get; set; }

        public bool IsDone(GameEntity entity, IAgentController controller) {
            // The check waits for the running animation. With a duration of 5, an animation still
            // playing at 5.2 delays completion until its callback clears _actionRunning.
            return DoneForced || (_passedTime>_watchTime && !_actionRunning);
        }

        public void Start(GameEntity entity, IAgentController controller)
        {
            UpdateLookAtPosition(controller);
        }

        
        private void UpdateLookAtPosition(IAgentController controller) {
            controller.AAC.transform.LookAt(_actionSpot.WorldPos - _actionSpot.transform.forward);
        }
        
        public void Stop(GameEntity entity, IAgentController controller)
        {
            if (!DoneForced) {
                _actionSpot.UnOccupy();
                if (_onDone != null) {
                    _onDone();
                }
            }
        }

        public void Update(GameEntity entity, IAgentController controller, float dtime)
        {
            _passedTime += dtime;

            if (!_actionRunning) {
                _actionRunning = true;
                // A value of r above 0.7 plays show, above 0.4 plays wonder, and the rest plays
                // the idle variant, roughly 30, 30 and 40 percent.
                float r = Random.Range(0.0f, 1.0f);
                if (r > 0.7f) {
                    controller.AAC.PlayAnimation("default_show", OnAnimationComplete, false, false);
                } else if (r > 0.4f) {
                    controller.AAC.PlayAnimation("default_wonder", OnAnimationComplete, false, false);
                } else {
                    controller.AAC.PlayAnimation("default_idleVar02", OnAnimationComplete, false, false);
                }

            }
        }

        private void OnAnimationComplete(AnimationResult result) {
            _actionRunning = false;
        }
    }
}
