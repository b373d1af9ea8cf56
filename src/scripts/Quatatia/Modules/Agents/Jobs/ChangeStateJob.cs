/*
 * A job that requests a visual state from the controller. It reports done only after the
 * controller calls back with the result, whatever that result is. Stop and Update do nothing.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class ChangeStateJob : IBehaviourJob
	{
		private string _targetVisualState;
		private bool _stateSet = false;
		private bool _isDone;

		public ChangeStateJob(string targetVisualState)
		{
			_targetVisualState = targetVisualState;
		}

		public bool DoneForced { get; set; }

		public bool JobStarted { get; set; }

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			// Stays false until OnStateSet runs, so the job never finishes if the controller never
			// invokes the callback.
			return _stateSet;
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			controller.SetVisualState(_targetVisualState, OnStateSet);
		}

		private void OnStateSet(AnimationResult result)
		{
			_stateSet = true;
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
		}
	}
}
