/*
 * Walks the agent to a point, optionally turning toward a rotation target, and once the base job's
 * arrival handling has run asks the controller to play a named special animation.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class MoveToAndPlayAnimationJob : MoveToJob
	{
		private string _animationName;
		
		public MoveToAndPlayAnimationJob(Vector3 moveTarget, MoveSpeed speed, string animationName = "") : base(moveTarget, speed)
		{
			_animationName = animationName;
			JobStarted = false;
		}

		public MoveToAndPlayAnimationJob(Vector3 moveTarget, Vector3 targetRotation, MoveSpeed speed, string animationName = "") : base (moveTarget, speed, null, targetRotation)
		{
			_animationName = animationName;
			JobStarted = false;
		}

		protected override void OnTargetReached(IAgentController animator)
		{
			// Base handling runs first so the reached flag and the look-at turn are applied before
			// playback; an empty or null name skips playback.
			base.OnTargetReached(animator);
			//play the animation after the target has been reached
			if (!string.IsNullOrEmpty(_animationName))
			{
				animator.PlaySpecialAnimation(_animationName);
			}
		}
	}
}
