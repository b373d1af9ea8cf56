using GalsaNia.Unity.AnimationSystem.Config;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// Shows an <see cref="AutoAnimationController"/>'s animations on the object's Mecanim <see cref="Animator"/>
    /// by playing the state of the animation's name; subclasses set the animator's parameters in OnUpdate.
    /// </summary>
    public class SimpleMecanimAnimationPlayer : MonoBehaviour, IAnimationPlayer
    {
        /// <summary>
        /// Found once and kept. Unity's null check also treats a destroyed Animator as null, so
        /// FindAnimator looks for a new one after that.
        /// </summary>
        protected Animator _animator;

        public AutoAnimationAnimConfig CurrentAnimation { get; private set; }

        /// <summary>True while no animation is shown, so the animator plays from its parameters.</summary>
        public virtual bool InputRequired
        {
            get { return CurrentAnimation == null; }
        }

        /// <summary>
        /// CurrentAnimation is set before the state is played, so InputRequired is already false
        /// when the animator jumps to the state named as the animation.
        /// </summary>
        public void Play(AutoAnimationAnimConfig animation, AnimationClip clip, bool crossFade)
        {
            FindAnimator();
            CurrentAnimation = animation;
            _animator.Play(animation.Name);
        }

        /// <summary>
        /// Clearing CurrentAnimation makes InputRequired true again, so the animator is driven by
        /// its parameters from here on.
        /// </summary>
        public void Stop()
        {
            CurrentAnimation = null;
        }

        private void Awake()
        {
            FindAnimator();
        }

        private void Update()
        {
            FindAnimator();
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Searches this object first, then its children, and adds an Animator when neither has
        /// one, so _animator is never null after this call.
        /// </summary>
        private void FindAnimator()
        {
            if (_animator != null)
            {
                return;
            }
            _animator = GetComponent<Animator>();
            if (_animator == null)
            {
                _animator = GetComponentInChildren<Animator>();
            }
            if (_animator == null)
            {
                _animator = gameObject.AddComponent<Animator>();
            }
        }
    }
}
