
/*
 * Fallen state with High priority that an incoming impulse can veto; it is dropped from the queue
 * only for a state ranked above High.
 */
namespace Horde.Game.Behavior
{
	public class KnockedDownGruntState : FallenGruntState
	{
		private float _impulseThreshold = -1;
		
		public KnockedDownGruntState(float duration) : base(duration, 0)
		{
		}
		
		public KnockedDownGruntState(float duration, float impulseThreshold) : base(duration, 0)
		{
			_impulseThreshold = impulseThreshold;
		}
		
		public override Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			if (!Active && grunt != null)
			{
				// A negative threshold, the default, falls back to a quarter of StumbleImpulse; an
				// explicit 0 means any impulse above zero vetoes it.
				float impulseThreshold = (_impulseThreshold >= 0) ? _impulseThreshold : 0.25f * grunt.Description.StumbleImpulse;
				if (grunt.ExternalImpulse.Length > impulseThreshold)
				{
					return Grunt.StatePriority.None;
				}
			}
			return Grunt.StatePriority.High;
		}

		public override bool SkipWhenQueued(Grunt grunt, Grunt.IState other)
		{
			return (int)other.GetPriority(grunt, this) > (int)Grunt.StatePriority.High;
		}
	}
}
