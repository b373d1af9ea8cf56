using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    [RequireComponent(typeof(Animator))]
    public class VisualStateAnimatorComponent : MonoBehaviour, IVisualStateComponent
    {
        public string State;
        public string AnimatorBool;

        private Animator _animator;

        public void Awake()
        {
            _animator = gameObject.GetComponent<Animator>();
        }

        /// <summary>
        /// Writes the Animator bool only when it differs from whether the binding has State.
        /// </summary>
        public void UpdateVisibility(IVisualGameEntityBinding entityBinding)
        {
            var show = entityBinding.HasStateFlag(State);

            if (_animator.GetBool(AnimatorBool) != show)
            {
                _animator.SetBool(AnimatorBool, show);
            }
        }
    }
}
