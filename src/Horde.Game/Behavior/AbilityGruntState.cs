
/*
 * Grunt state held while an ability runs: it carries a settable priority and never auto-attacks,
 * and while AbilityControlsPosition is set it also refuses falling and pushing.
 */
namespace Horde.Game.Behavior
{
	public class AbilityGruntState : GruntState
	{
		/// <summary>
		/// The Ultra initializer is always overwritten by the constructor's argument.
		/// </summary>
		private Grunt.StatePriority _priority = Grunt.StatePriority.Ultra;
		public bool Finished = false;
		public bool AbilityControlsPosition = false;
		public float AnimationSpeed = 1f;
		
		public AbilityGruntState(Grunt.StatePriority prio) : base()
		{
			Priority = prio;
		}
		
		public Grunt.StatePriority Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public override Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			return Priority;
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// Once Finished is set, any offered state replaces this one regardless of priority;
			// until then the base priority rule applies.
			if (Finished)
				return new Grunt.StateTransition(this.Transition, other);
			
			return base.TransitionsTo(other);
		}
		
		public override bool CanAutoAttack()
		{
			return false;
		}
		
		public override bool CanFallDown()
		{
			return !AbilityControlsPosition;
		}
		
		public override bool CanBePushed()
		{
			return !AbilityControlsPosition;
		}
	}
}
