/*
 * Grunt state for a self-running animation that never auto-attacks. It leaves when an optional
 * condition function returns true or when another AutoAnimationGruntState arrives, and otherwise
 * follows the base priority rule. With AnimationControlsPosition set, it raises the State
 * ignore-external flag for its lifetime and refuses falling and pushing.
 */
using System;

namespace Horde.Game.Behavior
{
	public class AutoAnimationGruntState : GruntState
	{
		public bool AnimationControlsPosition = false;

		private Func<bool> _mayTransition;

		public AutoAnimationGruntState() : base()
		{
			
		}

		public AutoAnimationGruntState(Func<bool> mayTransition) : base()
		{
			_mayTransition = mayTransition;
		}

		public void SetTransitionConditionFunction(Func<bool> mayTransition)
		{
			_mayTransition = mayTransition;
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// A null condition is skipped, so without one only the other two rules can end the
			// state.
			if ((_mayTransition != null) && _mayTransition.Invoke())
			{
				return new Grunt.StateTransition(this.Transition, other);
			}
		
			if (other is AutoAnimationGruntState)
				return new Grunt.StateTransition(this.Transition, other);

			return base.TransitionsTo(other);
		}

		public override void Start(Grunt grunt)
		{
			base.Start(grunt);
			
			if (AnimationControlsPosition)
				_grunt.IgnoreExternal |= Grunt.IgnoreExternalFlags.State;
		}

		public override void Stop()
		{
			// The flag is cleared only if AnimationControlsPosition still holds, and this happens
			// before base.Stop because that sets _grunt to null.
			if (AnimationControlsPosition)
				_grunt.IgnoreExternal &= ~Grunt.IgnoreExternalFlags.State;
		
			base.Stop();
		}

		public override bool CanAutoAttack()
		{
			return false;
		}
		
		public override bool CanFallDown()
		{
			return !AnimationControlsPosition;
		}
		
		public override bool CanBePushed()
		{
			return !AnimationControlsPosition;
		}
	}
}
