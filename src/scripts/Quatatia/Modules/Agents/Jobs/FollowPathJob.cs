/*
 * Like FindPathJob, but the nav-rect path is supplied by the caller and the agent always walks.
 * Start ends the job when the path is null. Update advances to the next waypoint within 0.6 units.
 * The steering force fades over the last unit before the final goal.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.PathNetwork;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class FollowPathJob : MoveToJob
	{
		private Stack<NavRect> _path;
		private Vector3 _finalGoal;

		/// <summary>
		/// The stack is kept by reference and popped as waypoints are consumed, so the caller's
		/// stack is emptied as the job runs.
		/// </summary>
		public FollowPathJob(Vector3 targetPosition, Stack<NavRect> path, Action targetReachedCallback = null, Vector3 lookTarget = default(Vector3)) : base(targetPosition, MoveSpeed.Walk, targetReachedCallback, lookTarget)
		{
			_path = path;
			_finalGoal = targetPosition;
		}

		public override void Start(GameEntity entity, IAgentController animator)
		{
			base.Start(entity, animator);

			if (_path == null)
			{
				DoneForced = true;
				return;
			}

			_targetPosition = GetNextTargetPosition();
		}

		public override void Update(GameEntity entity, IAgentController animator, float dtime)
		{
			if (Vector3.Distance(animator.AAC.transform.position, _targetPosition) <= 0.6f)
			{
				_targetPosition = GetNextTargetPosition();
			}

			base.Update(entity, animator, dtime);
		}

		protected override void ModifyMotion(IAgentController animator)
		{
			base.ModifyMotion(animator);
			float distance = Vector3.Distance(animator.AAC.transform.position,
				_finalGoal);

			// target seeking across the last two cells walked to avoid weird steering
			float p = CgMath.Linstep(0.0f, 1f, distance);

			// apply steering seek
			_force *= p;
		}

		/// <summary>
		/// Stack A,B gives A→B first, then the final goal. Every further call also returns the
		/// final goal.
		/// </summary>
		private Vector3 GetNextTargetPosition()
		{
			if (_path.Count > 0)
			{
				NavRect current = _path.Pop();

				if (_path.Count > 0)
				{
					NavRect next = _path.Peek();
					return current.GetMoveTargetForRect(next);
				}
			}

			return _finalGoal;
		}
	}	
}
