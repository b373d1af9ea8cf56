/*
 * Animation and facing control for an agent entity, plus walk or run speed choices.
 */
namespace GalsaNia.Quatatia.Modules.Agents
{
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Unity.AnimationSystem;
	using UnityEngine;

	public enum MoveSpeed
	{
		/// <summary>
		/// Explicit values 0 and 1 keep stored numbers stable.
		/// </summary>
		Walk = 0,
		Run = 1	
	}

    public interface IAgentController
    {
        GameEntity Entity { get; set; }

		bool Initialized{ get; }

		AutoAnimationController AAC{ get; }
				
		/// <summary>
		/// callback, immediately and crossFade are optional and default to null, false and false.
		/// </summary>
		void PlaySpecialAnimation (string animationName, AnimationCompleteCallback callback = null, bool immediately = false, bool crossFade = false);
		
		void SetVisualState(string visualState, AnimationCompleteCallback callback = null);

		/// <summary>
		/// fadeTime defaults to 0.
		/// </summary>
		void AbortCurrentAnimation(float fadeTime = 0.0f);
		
		void LookAt(Vector3 target);
		
		/// <summary>
		/// Overload that also takes an Action callback; the other LookAt overload takes none.
		/// </summary>
		void LookAt(Vector3 target, System.Action callback);
    }
}
