/*
 * Sets the agent's visual state and counts as done once the state-change callback has fired and
 * the controller's current state name reads "default", or once DoneForced is set.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Unity.AnimationSystem;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    public class PlayIdleJob : IBehaviourJob{
        private string _targetVisualState;
        private bool _stateSet;
        private bool _isDone;
        public PlayIdleJob(string targetVisualState) {
            _targetVisualState = targetVisualState;
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public bool IsDone(GameEntity entity, IAgentController controller) {
            // Until the callback has fired, the job stays unfinished even if the controller is
            // already in the default state.
            return DoneForced || (_stateSet && controller.AAC.CurrentStateName == "default");
        }

        public void Start(GameEntity entity, IAgentController controller) {
            controller.SetVisualState(_targetVisualState, new AnimationCompleteCallback(OnStateSet));
        }

        private void OnStateSet(AnimationResult result) {
            _stateSet = true;
        }

        /// <summary>
        /// Stop and Update do nothing; progress comes only from the callback and from IsDone
        /// polling.
        /// </summary>
        public void Stop(GameEntity entity, IAgentController controller) {}

        public void Update(GameEntity entity, IAgentController controller, float dtime) {}
    }
}
