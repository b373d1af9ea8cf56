/*
 * Drives an AutoAnimationController from entity flags. UpdateVisibility picks the animation state
 * of the first binding whose flag is present, or "default", and requests it only if it differs
 * from the last confirmed state. _currentState advances only when the controller reports Success,
 * so a failed request is repeated on the next update.
 */
using GalsaNia.Unity.AnimationSystem;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    [System.Serializable]
    public class StateAnimationBinding
    {
        public string VisualState = null;
        public string AnimationState = null;
    }
    
    [RequireComponent(typeof(AutoAnimationController))]
    public class VisualStateAnimationComponent : MonoBehaviour, IVisualStateComponent
    {
        /// <summary>
        /// Checked in order, so when several flags are present the earliest entry wins. Must be
        /// assigned before the first update.
        /// </summary>
        public StateAnimationBinding[] BindedStates = null;
        
        private AutoAnimationController _controller = null;

        private string _currentState = null;
        private string _targetState = null;

        public void Awake()
        {
            _controller = gameObject.GetComponent<AutoAnimationController>();
        }
        
        public void UpdateVisibility(IVisualGameEntityBinding entityBinding)
        {
            var state = GetCurrentState(entityBinding);
            
            if (state != _currentState)
            {
                // Recorded before the request so the callback knows which state succeeded; a newer
                // request overwrites it.
                _targetState = state;
                _controller.SetVisualState(_targetState, OnVisualStateSet, false);
            }
        }

        private void OnVisualStateSet(AnimationResult result)
        {
            if (result == AnimationResult.Success)
            {
                _currentState = _targetState;
            }
        }

        private string GetCurrentState(IVisualGameEntityBinding entityBinding)
        {
            foreach (var binding in BindedStates)
            {
                if (entityBinding.HasStateFlag(binding.VisualState))
                {
                    return binding.AnimationState;
                }
            }

            return "default";
        }
    }
}
