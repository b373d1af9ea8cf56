/*
 * Slides an agent's transform onto an action spot's interaction position with root motion turned
 * off. It runs the callback and finishes once the agent is within 0.02 units. IsDone reflects only
 * DoneForced, which Update sets on arrival.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using System;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class LerpToPositionJob : IBehaviourJob
	{
		private bool _isDone;
		private Vector3 _target;
		private GameEntity _entity;
		private AgentModule _agent;
		Action _callback;
		private EnclosureObjectAnimalActionSpot _actionSpot;

		public LerpToPositionJob(Vector3 target, Action callback, EnclosureObjectAnimalActionSpot actionSpot)
		{
			_target = target;
			_callback = callback;
			_actionSpot = actionSpot;
		}

		public bool DoneForced { get; set; }

		public bool JobStarted
		{
			get; set;
		}

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			return DoneForced;
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			_entity = entity;
			_agent = _entity.GetModule<AgentModule>();
			// Overwrites the constructor's target with the spot's interaction position computed
			// for this agent.
			_target = _actionSpot.CalcInteractionPos(_agent.Controller, _entity);
			// Root motion is disabled so the animator does not fight the direct position writes,
			// and it is re-enabled on arrival.
			_agent.Controller.AAC.GetComponent<Animator>().applyRootMotion = false;
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
			if (Vector3.Distance(_agent.Controller.AAC.transform.position, _target) > 0.02f)
			{
				// Each step covers dtime × 2.2 of the remaining distance, for example 22% at dtime
				// 0.1. The approach slows as it nears the target, and the snap below ends it.
				_agent.Controller.AAC.transform.position = Vector3.Lerp(_agent.Controller.AAC.transform.position, _target, dtime * 2.2f);
			}
			else
			{
				_agent.Controller.AAC.transform.position = _target;
				_agent.Controller.AAC.GetComponent<Animator>().applyRootMotion = true; 

				_callback();

				DoneForced = true;
			}
		}
	}
}
