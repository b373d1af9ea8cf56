/*
 * Walks an agent through a stack of world-space points, popping one point each time the agent
 * comes within 0.6 units of the current one. The final goal is the last element of the stack (Last
 * enumerates from the top down), taken in the constructor. The steering force fades over the last
 * unit before the final goal.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using Vectrics;
using System;
using System.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class FollowVectorPathJob : MoveToJob
	{
		private Stack<Vector3> _path;
		private Vector3 _finalGoal;

		/// <summary>
		/// The base move target and _finalGoal are both path.Last(), the bottom of the stack, which
		/// is the last point popped.
		/// </summary>
		public FollowVectorPathJob(Stack<Vector3> path, Action targetReachedCallback = null, Vector3 lookTarget = default(Vector3)) : base(path.Last(), MoveSpeed.Walk, targetReachedCallback, lookTarget)
		{
			_path = path;
			_finalGoal = path.Last();
		}

		public override void Start(GameEntity entity, IAgentController animator)
		{
			base.Start(entity, animator);

			if (_path == null)
			{
				DoneForced = true;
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
		/// Each call consumes a point. Once the stack is empty, the final goal is returned again.
		/// </summary>
		private Vector3 GetNextTargetPosition()
		{
			if (_path.Count > 0)
			{
				return _path.Pop();
			}

			return _finalGoal;
		}
	}
}
