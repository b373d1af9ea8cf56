/*
 * Movement job that, after the base job's arrival handling has run, switches the agent controller
 * to a stored visual state name.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class MoveToAndSetStateJob : MoveToJob
	{
		private string _targetState;
		
		public MoveToAndSetStateJob(string targetState, Vector3 targetRotation, MoveSpeed speed) : base (targetRotation, speed)
		{
			_targetState = targetState;
		}

		protected override void OnTargetReached(IAgentController animator)
		{
			base.OnTargetReached(animator);
			//set the visual state after the target has been reached
			animator.SetVisualState(_targetState);
		}
	}
}
