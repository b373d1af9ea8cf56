/*
 * Temporary state that swaps a grunt's hostileFlag and friendlyFlag bits on Start and swaps them
 * back on Stop. The bit it removed is handed to a TurnToEnemyInfluence.
 */
using System;

namespace Horde.Game.Behavior
{
	public class CrazedGruntState : TemporaryGruntState
	{
		public CrazedGruntState(float duration) : base(duration)
		{
		}
		
		public override void Start(Grunt grunt)
		{
			base.Start(grunt);
			int toggledFlags = ToggleFlags(grunt);
			AddInfluence(new Influence.Internal.TurnToEnemyInfluence(toggledFlags));
		}

		private int ToggleFlags(Grunt grunt)
		{
			int hostileFlag = 8;
			int friendlyFlag = 4;
			int gruntFlags = grunt.Flags;
			
			// The hostile bit is checked first; with neither bit set, nothing changes and 0 is
			// returned.
			if ((gruntFlags & hostileFlag) == hostileFlag)
			{
				grunt.Flags &= ~hostileFlag;
				grunt.Flags |= friendlyFlag;
				return hostileFlag;
			}
			else if ((gruntFlags & friendlyFlag) == friendlyFlag)
			{
				grunt.Flags &= ~friendlyFlag;
				grunt.Flags |= hostileFlag;
				return friendlyFlag;
			}

			return 0;
		}

		public override void Stop()
		{
			// Called while _grunt is still set, before base.Stop clears it.
			ToggleFlags(_grunt);
			base.Stop();
		}
		
		public override bool CanAutoAttack()
		{
			return true;
		}
		
		public override Grunt.Vulnerability CanBeTargeted()
		{
			return Grunt.Vulnerability.Normal;
		}
	}
}
