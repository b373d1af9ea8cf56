/*
 * Makes an agent wander across the path network one nav rect at a time. FillQueue only adds work
 * when the job queue is empty. It picks a neighbouring nav rect, preferring ones roughly ahead of
 * the agent's facing and ones marked as strolling areas, and queues a walking MoveToJob to that
 * rect's move target. OnCellReached is a hook that subclasses can override.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.PathNetwork;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
	public class StrollBehaviour : IAgentBehaviour
	{
		protected PathManager _pathManager;

		public StrollBehaviour(PathManager pathManager)
		{
			_pathManager = pathManager;
		}

		public virtual void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
		{
			if (AnimationJobs.Count == 0)
			{
				Vector3 forward = ctrl.AAC.gameObject.transform.forward;

				Vector3 nextGoal = GetNextGoal(Owner, forward);
				// GetNextGoal returns the current cell's world position when no move is possible,
				// so that value means "queue nothing".
				if (nextGoal != Owner.Spatial.Cell.ToWorldPos())
				{
					AnimationJobs.Enqueue(new MoveToJob(nextGoal, MoveSpeed.Walk, OnCellReached));
				}
			}
		}

		protected virtual void OnCellReached() { }

		private Vector3 GetNextGoal(GameEntity owner, Vector3 forward)
		{
			var startNavRect = _pathManager.GetNavRectContainingCell(owner.Spatial.Cell);

			if (startNavRect == null)
			{
				return owner.Spatial.Cell.ToWorldPos();
			}

			Vector3 startNavRectPosition = new Vector3(startNavRect.Area.X, 0, startNavRect.Area.Y);

			// Starts at -1 so the first eligible neighbour is always taken.
			float dotProductWithFacing = -1;
			NavRect nextNavRect = null;
			foreach (var navRect in startNavRect.GetNeighbours())
			{
				// Neighbours whose Position.y is below 16 are never chosen.
				if (navRect.Position.y < 16f)
				{
					continue;
				}
				Vector3 targetNavRectPosition = new Vector3(navRect.Area.X, 0, navRect.Area.Y);

				Vector3 targetNavRectNormalizedDirection = (targetNavRectPosition - startNavRectPosition).normalized;

				float featureDotProductWithFacing = Vector3.Dot(targetNavRectNormalizedDirection, forward);

				// The current choice is replaced when its facing dot is below -0.5, or by a coin
				// flip when the candidate's dot is at least -0.5, or when only the candidate is a
				// strolling area. Example with forward (0,0,1): a neighbour straight behind (dot
				// -1) taken first is replaced by a sideways one (dot 0) at once, because -1 <
				// -0.5.
				if (dotProductWithFacing < -0.5f ||
					(featureDotProductWithFacing >= -0.5f && Random.Range(0f, 1f) >= 0.5f) ||
					(!nextNavRect.StrollingArea && navRect.StrollingArea))
				{
					nextNavRect = navRect;
					dotProductWithFacing = featureDotProductWithFacing;
				}
			}

			if (nextNavRect == null)
			{
				return owner.Spatial.Cell.ToWorldPos();
			}

			return startNavRect.GetMoveTargetForRect(nextNavRect);
		}

		public void ResetTime() { }
	}
}
