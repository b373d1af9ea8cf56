
/*
 * Runs a supplied action once on Start and then yields to whatever state is offered next.
 */
namespace Horde.Game.Behavior
{
	public class ActionGruntState : GruntState
	{
		public delegate void GruntAction(Grunt subject);

		private GruntAction _action;

		public ActionGruntState(GruntAction action)
		{
			_action = action;
		}

		public override void Start(Grunt grunt)
		{
			base.Start(grunt);

			// Invoked after base.Start, so the state is already active and bound to the grunt when
			// the action runs.
			_action.Invoke(grunt);
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// immediately transition away
			return new Grunt.StateTransition(this.Transition, other);
		}
	}
}
