
/*
 * Timed state in which the grunt cannot auto-attack and reports Exposed vulnerability to
 * targeting.
 */
namespace Horde.Game.Behavior
{
	public class DazedGruntState : TemporaryGruntState
	{
		public DazedGruntState(float duration) : base(duration)
		{
			
		}
		
		public override bool CanAutoAttack()
		{
			return false;
		}
		
		public override Grunt.Vulnerability CanBeTargeted()
		{
			return Grunt.Vulnerability.Exposed;
		}
	}
}
