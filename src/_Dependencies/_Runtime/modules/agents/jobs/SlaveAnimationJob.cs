/*
 * Plays an animation on a separate master AutoAnimationController while this agent's controller
 * listens to it, optionally turning the agent toward a point first. Start either begins the turn
 * with root motion off and continues in OnRotated, or starts listening and playback at once.
 * OnAnimationComplete stops listening, marks the job done and fires the optional callback;
 * DoneForced also ends the job.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    public class SlaveAnimationJob : IBehaviourJob
    {
        private string _animationName;
        private bool _animationComplete;
        private string _targetVisualState;
        private System.Action _onAnimationComplete;
        private AutoAnimationController _masterController;
        private IAgentController _animator;
        private bool _immediately;
        private Vector3? _lookAtTarget;
        private bool _crossFade;
        private GameEntity _entity;

        public bool JobStarted { get; set; }

        public bool DoneForced { get; set; }

        public SlaveAnimationJob(string specialAnimation, AutoAnimationController masterController, System.Action callback = null, bool immediately = false, Vector3? lookAtTarget = null, bool crossFade = false)
        {
            _animationName = specialAnimation;
            _animationComplete = false;
            // This stays null, so Stop never changes the visual state for this job.
            _targetVisualState = null;
            _onAnimationComplete = callback;
            _masterController = masterController;
            _immediately = immediately;
            _lookAtTarget = lookAtTarget;
            _crossFade = crossFade;

            JobStarted = false;
        }

       

        public virtual void Start(GameEntity entity, IAgentController animator)
        {
            _animator = animator;
            _entity = entity;
            if (_lookAtTarget != null) {
                // Root motion is switched off while the agent turns, and OnRotated switches it
                // back on before playback begins.
                _animator.AAC.GetComponent<Animator>().applyRootMotion = false;
                animator.LookAt((Vector3)_lookAtTarget, OnRotated);
            }
            else {
                // Listening is started before the master plays, in the same order OnRotated uses.
                _animator.AAC.StartListenForMasterAnimations(_masterController);
                _masterController.PlayAnimation(_animationName, OnAnimationComplete, _immediately, _crossFade);
            }
            
            JobStarted = true;
        }

        /// <summary>
        /// Runs once the controller finishes the turn; for NPCController that is when the rotation
        /// is within 1 degree of the target.
        /// </summary>
        private void OnRotated() {
            _animator.AAC.GetComponent<Animator>().applyRootMotion = true;
            _animator.AAC.StartListenForMasterAnimations(_masterController);
            _masterController.PlayAnimation(_animationName, OnAnimationComplete, _immediately, _crossFade);
        }

        //jump of like this so the animator doesn"t jump back to idle between to animations
        public virtual void Stop(GameEntity entity, IAgentController animator)
        {
            if (!string.IsNullOrEmpty(_targetVisualState))
            {
                animator.SetVisualState(_targetVisualState);
            }
        }

        //"is" returns true when job is done (next job is started), ether by forced explicit order or based on some condition
        public virtual bool IsDone(GameEntity entity, IAgentController animator)
        {
            return _animationComplete || DoneForced;
        }

        void OnAnimationComplete(AnimationResult result)
        {
            // Listening ends before the job is marked done and before the callback runs.
            _animator.AAC.StopListenForMasterAnimations();
            _animationComplete = true;
            if (_onAnimationComplete != null) _onAnimationComplete();

        }

        public virtual void Update(GameEntity entity, IAgentController animator, float dtime)
        {
        }
    }
}
