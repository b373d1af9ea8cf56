namespace GalsaNia.Assets.Scripts.Actors
{
	using System;
	using GalsaNia.Unity.AnimationSystem;
	using UnityEngine;

	/// <summary>
	/// Implicit values start at Idle = 0, so a default MotionState is Idle.
	/// </summary>
	public enum MotionState
	{
		Idle,
		StartWalk,
		Walk,
		StartTurnAround,
		StandTurn,
		StartStandTurn,
		TurnAround,
		Stop,
		PlayAnimation
	}

	/// <summary>
	/// Success is 0 and thus the default; Canceled and Failed are distinct outcomes.
	/// </summary>
	public enum MotionActionResult {
		Success,
		Canceled,
		Failed
	};

	/// <summary>
	/// Public Controller interface for entity movement.
	/// </summary>
	public interface IActorController
	{
		/// <summary>
		/// default movement speed
		/// </summary>
		/// <value>The default movement speed.</value>
		float DefaultMovementSpeed { get; set; }
		
		/// <summary>
		/// Returns the distance to the current motion target
		/// </summary>
		/// <returns>The distance to target.</returns>
		float GetDistanceToTarget();

		/// <summary>
		/// Plays an animation in the auto animation controller
		/// </summary>
		/// <param name="animName">Name of the animation (identifier from the auto animation state machine)</param>
		/// <param name="onAnimComplete">callback when the animation is complete (optional)</param>
		/// <param name="abortFadeTime">fade out time and an abort event to call onAnimComplete with AnimationResult.Abort (optional)</param>
		void PlayAnimation(string animName, AnimationCompleteCallback onAnimComplete = null, float abortFadeTime = -1);

		/// <summary>
		/// Sets the visual state in the auto animation controller
		/// </summary>
		/// <param name="visualStateName">Name of the visual state (identifier from the auto animation state machine)</param>
		/// <param name="onAnimComplete">Callback when the animation is complete (optional)</param>
		void SetVisualState(string visualStateName, AnimationCompleteCallback onAnimComplete = null);

		/// <summary>
		/// Stops the current auto animation controller animation
		/// </summary>
		void StopAnimation();

		/// <summary>
		/// Walk to the target position following the provided path
		/// </summary>
		/// <param name="path">movement path</param>
		/// <param name="callback">callback with the result of the movement</param>
		void MoveOnPath(Path path, float posTolerance, Action<MotionActionResult> callback = null);

		/// <summary>
		/// Stops movement; it takes no callback, unlike MoveOnPath, which reports a
		/// MotionActionResult.
		/// </summary>
		void StopMove();

		/// <summary>
		/// Turn towards the target rotation
		/// </summary>
		/// <param name="rot">target rotation</param>
		void SetTargetRotation(Quaternion rot, float tolerance = 0);

		/// <summary>
		/// Walks towards the target
		/// </summary>
		/// <param name="pos">target position</param>
		void SetTargetPosition(Vector3 pos);

		/// <summary>
		/// Turn towards the world position targetPosition
		/// </summary>
		/// <param name="targetPosition">target position to look at</param>
		void SetLookAtPosition(Vector3 targetPosition, float tolerance = 0);

		/// <summary>
		/// Forces the position of the entity without any further checks
		/// </summary>
		/// <param name="pos">Position.</param>
		void ForcePosition(Vector3 pos);

		/// <summary>
		/// Abort the current animation.
		/// </summary>
		/// <param name="fadeTime">Fade time.</param>
		void AbortCurrentAnimation(float fadeTime = 0);

		/// <summary>
		/// Determines whether the target rotation is reached
		/// </summary>
		/// <returns><c>true</c> if target rotation (set through TurnTowards) is reached; otherwise, <c>false</c>.</returns>
		bool IsTargetRotationReached();

        /// <summary>
        /// Returns the AutoAnimationController that PlayAnimation and SetVisualState are documented
        /// to use.
        /// </summary>
        AutoAnimationController GetAutoAnimationController();

		MotionState GetMotionState();

		/// <summary>
		/// Getters return Vector3 and Quaternion, which are structs, so each call yields a copy.
		/// </summary>
		Vector3 GetPosition();
		Quaternion GetRotation();
		Vector3 GetForwardDir();
	}
}
