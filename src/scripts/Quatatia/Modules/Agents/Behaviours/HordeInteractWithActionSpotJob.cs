/*
 * A path-following job that walks an agent to an action spot and runs the spot's action there. The
 * constructor occupies the spot right away, so the spot stays reserved from creation onward. Stop
 * frees it again: at once if the agent ended more than 0.5 units from the interaction position, or
 * only after ExecuteAction's callback when it arrived. The optional callbacks fire on arrival and
 * after the action finishes, in that order.
 */
using Assets.Scripts.Motion;
using Horde;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Behaviours;
using GalsaNia.Quatatia.Modules.PathNetwork;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
	public class HordeInteractWithActionSpotJob : GalsaNia.Quatatia.Modules.Animals.Behaviours.FollowPathJob
	{
		private Action _onAnimationFinished;
		private GalsaNia.Quatatia.Modules.PathNetwork.IActionSpot _targetSpot;
		private Action _onTargetReached;

		public HordeInteractWithActionSpotJob(AbstractMotionModule animalMotion, Stage stage, GalsaNia.Quatatia.Modules.PathNetwork.IActionSpot targetSpot, Action onAnimationFinished = null, Action onTargetReached = null) : base (animalMotion, stage)
		{
			_targetSpot = targetSpot;
			_targetSpot.Occupy();
			_onAnimationFinished = onAnimationFinished;
			_onTargetReached = onTargetReached;
			// Arrival radius that Stop checks against the distance between target and root
			// position.
			_distanceToGoal = 0.5f;
		}

		protected override void DetermineTargetPosition(IAgentController controller)
		{			
			// The spot computes the interaction position for this controller and owner, and
			// HordeBridge.V2 converts it to the 2D type that _targetPosition uses.
			_targetPosition = HordeBridge.V2(_targetSpot.CalcInteractionPos(controller, _animalMotion.Owner));
		}

		public override void Stop(GameEntity entity, IAgentController controller)
		{
			base.Stop(entity, controller);
			//Agent hat sein Ziel erreicht
			if (_targetPosition.Distance(_animalMotion.RootPosition) < _distanceToGoal)
			{
				if (_onTargetReached != null)
					_onTargetReached();

				_targetSpot.ExecuteAction(entity, () =>
				{
					// The spot is released before the finished callback runs, so that callback may
					// already hand the spot to another agent.
					_targetSpot.UnOccupy();

					if (_onAnimationFinished != null)
					{
						_onAnimationFinished();
					}
				});
			}
			//Agent hat sein ziel aus den Augen verloren
			else
			{
				_targetSpot.UnOccupy();
			}
		}
	}
}
