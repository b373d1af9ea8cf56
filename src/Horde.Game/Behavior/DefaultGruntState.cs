/*
 * Fallback grunt state with Low priority whose transition type is Suspend instead of the base
 * Stop.
 */
using Horde.Game.Behavior;

namespace Horde.Game.Behavior
{
	public class DefaultGruntState : GruntState
	{
		public DefaultGruntState() : base()
		{
			
		}

		public override Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			return Grunt.StatePriority.Low;
		}

		public override Grunt.StateTransitionType Transition
		{
			get
			{
				return Grunt.StateTransitionType.Suspend;
			}
		}
	}
}
