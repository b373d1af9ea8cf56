
/*
 * Fallen state for a grunt's corpse. It outranks almost every other state, is never dropped from
 * the queue, and runs an optional action once, on the first Update after TriggerAction is set.
 */
namespace Horde.Game.Behavior
{
	public class CorpseGruntState : FallenGruntState
	{
		public delegate void GruntAction(Grunt subject);
		public bool TriggerAction = false;

		private GruntAction _action;
		private readonly Grunt.Vulnerability _vulnerability;

		public override Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			// While not yet active, a push stronger than a quarter of StumbleImpulse gives this
			// state priority None; for example, StumbleImpulse 8 makes the cutoff 2, so an impulse
			// of 3 drops it to None.
			if (!Active && grunt != null && grunt.ExternalImpulse.Length > 0.25f * grunt.Description.StumbleImpulse)
			{
				return Grunt.StatePriority.None;
			}
			
			if (other is CorpseGruntState)
			{
				// Against another corpse state, only an untargetable one (vulnerability None)
				// claims Ultra.
				if (_vulnerability == Grunt.Vulnerability.None)
					return Grunt.StatePriority.Ultra;
				else
					return Grunt.StatePriority.None;
			}
			else
			{
				return Grunt.StatePriority.Ultra;
			}
		}

		public override bool SkipWhenQueued(Grunt grunt, Grunt.IState other)
		{
			return false;
		}
		
		public CorpseGruntState(GruntAction action, int ClearFlags = 0) : base(-1.0f, ClearFlags)
		{
			_action = action;
			TriggerAction = false;
			_vulnerability = Grunt.Vulnerability.None;
		}
		
		public CorpseGruntState(GruntAction action, Grunt.Vulnerability vulnerability, int ClearFlags = 0) : base(-1.0f, ClearFlags)
		{
			_action = action;
			TriggerAction = false;
			_vulnerability = vulnerability;
		}

		public override Grunt.Vulnerability CanBeTargeted()
		{
			return _vulnerability;
		}

		public override void Update(float dt)
		{
			base.Update(dt);
			if (_action != null && TriggerAction)
            {
                _action.Invoke(_grunt);
                // Cleared after the call so the action runs at most once.
                _action = null;
            }
		}

		public override void Stop()
		{
			base.Stop();
		}
	}
}
