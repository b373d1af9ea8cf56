/*
 * Each update, sets Mecanim parameters from a state taken from the owning entity's
 * IAnimalAnimatorStateProvider module. While no animation is playing, the current state eases
 * toward the provider's target at rates set by Agility and Acceleration. While one plays, the
 * state jumps straight to Animate. AnimalAnimatorState holds move, aim, velocity, force, direction
 * and a visual mode, and offers easing and merging of two states.
 */
using GalsaNia.Unity.AnimationSystem;
using System;
using UnityEngine;

namespace Assets.Scripts.Motion
{
    [RequireComponent(typeof(AutoAnimationController))]
    public class AnimalAnimatorController : SimpleMecanimAnimationPlayer
    {
        public float Agility = 2f;
        public float Acceleration = 1f;
        
        private AutoAnimationController _aac;
        private IAnimalAnimatorStateProvider _animStateSrc;

        private AnimalAnimatorState _state = AnimalAnimatorState.Neutral;

        #region hashed param names

        private static readonly int _moveX = Animator.StringToHash("move_X");
        private static readonly int _moveY = Animator.StringToHash("move_Y");
        private static readonly int _aimX = Animator.StringToHash("aim_X");
        private static readonly int _aimZ = Animator.StringToHash("aim_Z");
        private static readonly int _velocity = Animator.StringToHash("velocity");
        private static readonly int _direction = Animator.StringToHash("direction");
        private static readonly int _force = Animator.StringToHash("force");
        private static readonly int _resist = Animator.StringToHash("resist");
        private static readonly int _animate = Animator.StringToHash("animate");

        #endregion hashed param names
        
        /// <summary>
        /// Input is needed only when the AutoAnimationController has left its default state and the
        /// base class also requires input. The component is fetched on first use.
        /// </summary>
        public override bool InputRequired
        {
            get
            {
                if (_aac == null)
                {
                    _aac = gameObject.GetComponent<AutoAnimationController>();
                }
                return _aac.CurrentStateName != _aac.defaultStateName && base.InputRequired;
            }
        }

        /// <summary>
        /// Finds the module through the nearest GameEntityComponent in the parents and caches it.
        /// OnDisable clears the cache, so the next use looks it up again.
        /// </summary>
        private IAnimalAnimatorStateProvider AnimStateSrc
        {
            get
            {
                if (_animStateSrc == null)
                {
                
                // Throws if no GameEntityComponent exists in the parents, because the null result
                // is dereferenced.
                _animStateSrc = GetComponentInParent<GameEntityComponent>().GameEntity.GetModule<IAnimalAnimatorStateProvider>();
                }
                return _animStateSrc;
            }
        }

        public bool AnimationPossible { get { return _state.State == AnimalAnimatorState.VisualState.Animation; } }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // While Cull is set, nothing is written, so the animator keeps the last parameters it
            // received.
            if (AnimStateSrc != null && !AnimStateSrc.Cull)
            {
                if (CurrentAnimation == null)
                {
                    var target = _animStateSrc.GetActorAnimatorState();
                    // Moves a fraction of the remaining distance toward the target each frame,
                    // scaled by the frame time.
                    _state = AnimalAnimatorState.Towards(_state, target, Agility, Acceleration, Time.deltaTime);
                }
                else
                {
                    _state = AnimalAnimatorState.Animate;
                }
                ApplyStateToAnimator();
            }
        }

        private void ApplyStateToAnimator()
        {
            _animator.SetFloat(_moveX, _state.Move.X);
            _animator.SetFloat(_moveY, _state.Move.Y);
            
            _animator.SetFloat(_aimX, _state.Aim.X);
            // The 2D aim's Y feeds aim_Z because Vector2D Y corresponds to world z, as in
            // HordeBridge.V2.
            _animator.SetFloat(_aimZ, _state.Aim.Y);

            _animator.SetFloat(_velocity, _state.Velocity);
            _animator.SetFloat(_direction, _state.Direction);
            _animator.SetFloat(_force, _state.Force);

            _animator.SetBool(_resist, _state.State == AnimalAnimatorState.VisualState.Resist);
            _animator.SetBool(_animate, _state.State == AnimalAnimatorState.VisualState.Animation);
        }

        /// <summary>
        /// Drops the cached provider so a re-enabled object resolves it again.
        /// </summary>
        private void OnDisable()
        {
            _animStateSrc = null;
        }
    }

    public struct AnimalAnimatorState
    {
        /// <summary>
        /// All-zero state whose mode is Motion, the enum's first member.
        /// </summary>
        public static AnimalAnimatorState Neutral = new AnimalAnimatorState();
        public static AnimalAnimatorState Animate = new AnimalAnimatorState() { State = VisualState.Animation };

        public Vectrics.Vector2D Move;
        public Vectrics.Vector2D Aim;
        public float Velocity;
        public float Force;
        public float Direction;
        public VisualState State;

        public enum VisualState
        {
            Motion,
            Resist,
            Animation
        }

        public override string ToString()
        {
            return string.Format("Velocity: {0}, Force: {1}, Direction: {2}, Move: {3}, Aim: {4}", Velocity, Force, Direction, Move, Aim);
        }

        /// <summary>
        /// Move and Velocity ease at the acceleration rate; Aim, Force and Direction ease at the
        /// agility rate. The visual mode switches at once.
        /// </summary>
        public static AnimalAnimatorState Towards(AnimalAnimatorState from, AnimalAnimatorState target, float agility, float acceleration, float dt)
        {
            var state = new AnimalAnimatorState()
            {
                Move = Towards(from.Move, target.Move, acceleration, dt),
                Aim = Towards(from.Aim, target.Aim, agility, dt),
                Velocity = Towards(from.Velocity, target.Velocity, acceleration, dt),
                Force = Towards(from.Force, target.Force, agility, dt),
                Direction = Towards(from.Direction, target.Direction, agility, dt),
                State = target.State
            };

            return state;
        }

        /// <summary>
        /// Move is blended toward whichever input is longer: lengths 1 and 3 give t = 3/4.01, about
        /// 0.75. The 0.01 keeps the divisor non-zero, and when both inputs are zero t becomes 0.
        /// Direction is blended the same way by absolute value. Aim, Velocity and Force take the
        /// larger of the two, and the mode stays Motion from Neutral.
        /// </summary>
        public static AnimalAnimatorState Merge(AnimalAnimatorState first, AnimalAnimatorState second)
        {
            var result = Neutral;
            
            var l1 = first.Move.Length + second.Move.Length + 0.01f;
            result.Move = Vectrics.CgMath.Lerp(first.Move, second.Move, second.Move.Length / l1);

            var l2 = Math.Abs(first.Direction) + Math.Abs(second.Direction) + 0.01f;
            result.Direction = Vectrics.CgMath.Lerp(first.Direction, second.Direction, Math.Abs(second.Direction) / l2);

            result.Aim = Vectrics.CgMath.Max(first.Aim, second.Aim);
            result.Velocity = Math.Max(first.Velocity, second.Velocity);
            result.Force = Math.Max(first.Force, second.Force);

            return result;
        }

        /// <summary>
        /// Step equals agility times the remaining distance times dt. With agility 2, dt 0.1 and
        /// distance 1, the step is 0.2 and 0.8 remains, so each frame covers a fixed fraction of
        /// the gap.
        /// </summary>
        private static Vectrics.Vector2D Towards(Vectrics.Vector2D from, Vectrics.Vector2D to, float agility, float dt)
        {
            float distance = agility * from.Distance(to);

            return Vectrics.CgMath.Towards(from, to, distance * dt);
        }

        private static float Towards(float from, float to, float agility, float dt)
        {
            float distance = agility * Math.Abs(to - from);

            return Vectrics.CgMath.Towards(from, to, distance * dt);
        }
    }
}
