/*
 * Wraps an AutoAnimationController for a game entity; every play call is a no-op until Controller
 * is set. An animation can chain into a visual state: NextState is written on the
 * MeshRenderModule's current state info before playing, and OnAnimationComplete reads it back when
 * the controller reports completion. WaitAndPlayAnimation instead holds the owner's AgentModule in
 * waiting mode while the animation plays. A separate per-type listener registry lets other code
 * subscribe to named animation events that FireEvent dispatches.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;
using System.Collections.Generic;
using UnityEngine;
using AnimationEvent = GalsaNia.Unity.AnimationSystem.AnimationEvent;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public class AnimationModule : IGameEntityModule
    {
		private AutoAnimationController _controller;

	    private GameEntity _owner;
	    public GameEntity Owner
	    {
		    get
		    {
			    return _owner;
		    }
		    set
		    {
			    _owner = value;
		    }
	    }

        /// <summary>
        /// Raised by each constructor and lowered only by the finalizer, so it counts instances the
        /// garbage collector has not yet finalized, not just those still in use.
        /// </summary>
        public static int InstanceCount = 0;

		public AnimationModule()
		{
			InstanceCount += 1;
		}

        ~AnimationModule()
		{
            InstanceCount -= 1;
		}

        public AutoAnimationController Controller
        {
			set
            {
                _controller = value;
			}
            get
            {
                return _controller;
            }
        }

		public void PlayAnimationWithCallback(string animName, AnimationCompleteCallback animationCompleteCallback = null,
	        bool abortAnimation = false)
	    {
		    if (_controller == null)
			    return;
		    _controller.PlayAnimation(animName, animationCompleteCallback, abortAnimation);
	    }

		public void WaitAndPlayAnimation(string animName)
	    {
		    if (_controller == null)
			    return;

		    Owner.GetModule<AgentModule>().WaitForInteraction(true);
		    // abortAnimation is true here; OnWaitForAnimationCompleted clears the wait whatever
		    // the AnimationResult.
		    _controller.PlayAnimation(animName, OnWaitForAnimationCompleted, true);
	    }

		private void OnWaitForAnimationCompleted(AnimationResult result)
	    {
		    Owner.GetModule<AgentModule>().WaitForInteraction(false);
	    }


        public void PlayAnimation(string animName, string animationCompleteState = null, bool abortAnimation = false)
        {
            if (_controller == null)
                return;

            if (animationCompleteState == null)
            {
                _controller.PlayAnimation(animName, null, abortAnimation);
            }
            else
            {
                // Example: PlayAnimation("eat", "idle") stores "idle" as NextState on the current
                // render state, and when "eat" completes OnAnimationComplete calls
                // SetVisualState("idle").
                var meshRend = Owner.Renderer as MeshRenderModule;
                var stateInfo = meshRend.GetStateInfo(Owner.Renderer.State);
                stateInfo.NextState = animationCompleteState;

                _controller.PlayAnimation(animName, OnAnimationComplete, abortAnimation);
            }
        }

		/// <summary>
		/// Looks the Animator up on every access rather than caching it.
		/// </summary>
		public Animator Animator
		{
			get { return _controller.gameObject.GetComponent<Animator>(); }
		}

		public void SetVisualState(string visualStateName, string animationCompleteState = null, bool playTransition = true)
        {
            if (_controller == null)
                return;

			if (animationCompleteState == null)
			{
	            // The controller receives the inverse of playTransition as its third argument.
	            _controller.SetVisualState(visualStateName, null, !playTransition);
			}
			else
			{
                var meshRend = Owner.Renderer as MeshRenderModule;
                var stateInfo = meshRend.GetStateInfo(Owner.Renderer.State);
                stateInfo.NextState = animationCompleteState;

                _controller.SetVisualState(visualStateName, OnAnimationComplete, !playTransition);
			}
        }

		private void OnAnimationComplete(AnimationResult result)
        {
			// Renderers other than MeshRenderModule, or a missing state info, end the chain
			// silently.
			if (Owner == null || Owner.Renderer == null || !(Owner.Renderer is MeshRenderModule))
			{
				return;
			}

			var meshRend = Owner.Renderer as MeshRenderModule;
			var stateInfo = meshRend.GetStateInfo(Owner.Renderer.State);

			if (stateInfo == null)
				return;

            // The chained SetVisualState passes no completion state, so no further callback is
            // registered and the chain stops after this step.
            if (!string.IsNullOrEmpty(stateInfo.NextState)) {
                SetVisualState(stateInfo.NextState);
            }
        }

        public delegate void AnimationEventListener(Dictionary<string, string> data);

        private Dictionary<string, List<AnimationEventListener>> _eventListeners = new Dictionary<string, List<AnimationEventListener>>();

        public void RegisterEventListener(string type, AnimationEventListener listener) {
            if (!_eventListeners.ContainsKey(type)) {
                _eventListeners.Add(type, new List<AnimationEventListener>());
            }
            // Listeners are compared by delegate equality, so registering the same method on the
            // same target twice for one type throws.
            if (!_eventListeners[type].Contains(listener)) {
                _eventListeners[type].Add(listener);
            }
            else {
                throw new System.Exception("AnimationEventListener already registered!");
            }
        }

        /// <summary>
        /// Unknown types and unregistered listeners are ignored.
        /// </summary>
        public void UnRegisterEventListener(string type, AnimationEventListener listener) {
            if (_eventListeners.ContainsKey(type)) {
                if (_eventListeners[type].Contains(listener)) {
                    _eventListeners[type].Remove(listener);
                }
            }
        }

        public void FireEvent(string type, Dictionary<string, string> data) {
            if (_eventListeners.ContainsKey(type)) {
                // Iterates a copy, so a listener can register or unregister during dispatch
                // without breaking the loop; listeners run in registration order.
                foreach (var listener in _eventListeners[type].ToArray()) {
                    listener(data);
                }
            }
        }
    }
}
