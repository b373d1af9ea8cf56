/*
 * Unity component that sets a visitor's Mecanim parameters each frame. While no scripted animation
 * plays, it eases a locally kept velocity and direction toward the target state from the owner's
 * VisitorMotionModule. While one plays, it switches to the Animation state. The result is written
 * to the animator's velocity, direction and animate parameters.
 */
using UnityEngine;
using GalsaNia.Unity.AnimationSystem;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    [RequireComponent(typeof(AutoAnimationController))]
    public class VisitorAnimatorController : SimpleMecanimAnimationPlayer
    {
        /// <summary>
        /// The parameter names are hashed once, so the per-frame setters use integer ids.
        /// </summary>
        private static readonly int _velocity = Animator.StringToHash("velocity");
        private static readonly int _direction = Animator.StringToHash("direction");
        private static readonly int _animate = Animator.StringToHash("animate");

        private AutoAnimationController _aac;
        private VisitorMotionModule _animStateSrc;
        VisitorAnimatorState _state = VisitorAnimatorState.Neutral;

        /// <summary>
        /// Scales how quickly the smoothed state closes the gap to its target, through
        /// VisitorAnimatorState.Towards.
        /// </summary>
        public float Agility = 2;

        public override bool InputRequired {
            get {
                if (_aac == null) {
                    _aac = gameObject.GetComponent<AutoAnimationController>();
                }
                // Input is reported only while the auto controller is away from its default state
                // and the base class also requires it.
                return _aac.CurrentStateName != _aac.defaultStateName && base.InputRequired;
            }
        }

        VisitorMotionModule AnimStateSrc {
            get {
                if (_animStateSrc == null) {
                    // The module is found once through the parent GameEntityComponent and cached.
                    // OnDisable clears the cache, so it is looked up again after the component is
                    // enabled.
                    _animStateSrc = GetComponentInParent<GameEntityComponent>().GameEntity.GetModule<VisitorMotionModule>();
                }
                return _animStateSrc;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (AnimStateSrc != null) {
                if (CurrentAnimation == null) {
                    var target = _animStateSrc.GetActorAnimatorState();
                    _state = VisitorAnimatorState.Towards(_state, target, Agility, Time.deltaTime);
                } else if (_state.State != VisitorAnimatorState.VisualState.Animation) {
                    _state = VisitorAnimatorState.Animate;
                }

                ApplyStateToAnimator();
            }
        }

        void ApplyStateToAnimator()
        {
            _animator.SetFloat(_velocity, _state.Velocity);
            _animator.SetFloat(_direction, _state.Direction);
            _animator.SetBool(_animate, _state.State == VisitorAnimatorState.VisualState.Animation);
        }

        private void OnDisable()
        {
            _animStateSrc = null;
        }
    }
}
