/*
 * Timed state that swaps the body to FallenBody, strips chosen body flags and ignores external
 * State input, then restores all three on Stop. Meanwhile it cannot be pushed, never auto-attacks
 * and reports Defenseless.
 */
using System;

namespace Horde.Game.Behavior
{
	public class FallenGruntState : TemporaryGruntState
	{
		private BodyDesc _original;
		private int _clearFlags;
		private int _clearedFlags;
		public bool Recovered = false;

		public FallenGruntState(float duration, int clearFlags = 0) : base(duration)
		{
			_clearFlags = clearFlags;
		}

		public override void Start(Grunt grunt)
		{
			base.Start(grunt);
			_original = grunt.Description;
			
			// Only bits actually present are recorded, so Stop restores exactly those; for
			// example, body flags 0b0110 with clearFlags 0b0011 records 0b0010 and leaves 0b0100.
			_clearedFlags = grunt.Body.Flags & _clearFlags;
			_grunt.Body.Flags &= ~_clearedFlags;
			
			_grunt.Body.ChangeDescription(BodyDescriptions.FallenBody, true);
			_grunt.IgnoreExternal |= Grunt.IgnoreExternalFlags.State;
		}

		public override void Stop()
		{
			_grunt.Body.ChangeDescription(_original, false);
			_grunt.Body.Flags |= _clearedFlags;
			_grunt.IgnoreExternal &= ~Grunt.IgnoreExternalFlags.State;
			
			base.Stop();
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// A state that outranks this one replaces it. Until Recovered is set, any other state
			// gets a transition of type None instead of the base result.
			if ((int)GetPriority(_grunt, other) < (int)other.GetPriority(_grunt, this))
				return new Grunt.StateTransition(this.Transition, other);
			
			// last resort
			if (Recovered == false)
				return new Grunt.StateTransition(Grunt.StateTransitionType.None, other);
			
			return base.TransitionsTo(other);
		}
		
		public override Grunt.Vulnerability CanBeTargeted()
		{
			return Grunt.Vulnerability.Defenseless;
		}
		
		public override bool CanBePushed()
		{
			return false;
		}

		public override bool CanAutoAttack()
		{
			return false;
		}
	}
}
