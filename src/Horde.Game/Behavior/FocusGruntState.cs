/*
 * State that steers the grunt toward a focus target through a FocusInfluence. It stays until
 * Unfocus is called or the base priority rule lets another state in.
 */
using Horde.Game.Influence.Internal;

namespace Horde.Game.Behavior
{
	public class FocusGruntState : GruntState
	{
		private bool _done = false;
		
		public FocusGruntState(IPositionProvider focusTarget) : base()
		{
			AddInfluence(new FocusInfluence(focusTarget));
		}

		public void Unfocus()
		{
			_done = true;
		}
		
		public override void Stop()
		{
			// Empties the influence list; Start does not refill it, only SetFocusTarget does.
			ClearInfluences();
			base.Stop();
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			if (_done)
				return new Grunt.StateTransition(this.Transition, other);
			
			return base.TransitionsTo(other);
		}
		
		public void SetFocusTarget(IPositionProvider focusTarget)
		{
			ClearInfluences();
			AddInfluence(new FocusInfluence(focusTarget));
		}
	}
}
