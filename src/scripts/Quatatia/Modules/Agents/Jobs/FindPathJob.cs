/*
 * Finds a nav-rect path from the entity's cell to the target cell and steers along it. Start plans
 * the route with PathFinder and ends the job at once when either rect or the path is missing.
 * Update moves to the next waypoint once the agent is close to the current one. ModifyMotion fades
 * the steering force out near the final goal over _seekDistance. Subclasses may override
 * GetNextTargetPosition and set _seekDistance.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class FindPathJob : MoveToJob
	{
		protected Vector3 _finalGoal;
		private Stack<NavRect> _path;
		protected float _seekDistance;

		public FindPathJob(Vector3 moveTarget, MoveSpeed speed, Action targetReachedCallback = null, Vector3 lookTarget = default(Vector3)) : base(moveTarget, speed, targetReachedCallback, lookTarget)
		{
			// _targetPosition gets replaced by waypoints, so the real destination is kept here for
			// the last step and for the fade-out.
			_finalGoal = moveTarget;
		}

		public override void Start(GameEntity entity, IAgentController animator)
		{
			base.Start(entity, animator);
			PathManager pathManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathManager;
			NavRect startRect = pathManager.GetNavRectContainingCell(entity.Spatial.Cell);
			NavRect targetRect = pathManager.GetNavRectContainingCell(_targetPosition.FromWorldToCell());

			if (startRect == null || targetRect == null)
			{
				DoneForced = true;
				return;
			}

			PathFinder pathFinder = new PathFinder();
			pathFinder.FindPath(startRect, targetRect);
			_path = pathFinder.GetPath();

			if (_path == null)
			{
				DoneForced = true;
				return;
			}

			// Start has already replaced _targetPosition with the first waypoint before the first
			// Update runs.
			_targetPosition = GetNextTargetPosition();
		}

		public override void Update(GameEntity entity, IAgentController animator, float dtime)
		{
			// A waypoint counts as reached within the base class's variance plus 0.1 units.
			if (Vector3.Distance(animator.AAC.transform.position, _targetPosition) <= _distanceVarianceToTargetPosition + 0.1f)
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
			float p = CgMath.Linstep(0.0f, _seekDistance, distance);

			// apply steering seek
			_force *= p;
		}

		/// <summary>
		/// Pops the current rect and returns the crossing toward the next one. Once one rect or
		/// none is left, it returns the final goal. Example with stack A,B,C: the calls return A→B,
		/// then B→C, then the goal.
		/// </summary>
		protected virtual Vector3 GetNextTargetPosition()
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
