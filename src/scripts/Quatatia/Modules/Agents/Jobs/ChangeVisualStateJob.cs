/*
 * A job that asks the controller for a visual state without a callback. It is done once the auto
 * animation controller's current state name equals the target, and it is checked each time IsDone
 * is called.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class ChangeVisualStateJob : IBehaviourJob
	{
		private string _targetVisualState;

		public ChangeVisualStateJob(string targetVisualState)
		{
			_targetVisualState = targetVisualState;
		}

		public bool DoneForced { get; set; }

		public bool JobStarted { get; set; }

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			return _targetVisualState == controller.AAC.CurrentStateName; 
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			controller.SetVisualState(_targetVisualState, null);
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
		}
	}
}
