using Vectrics;

namespace Horde.Game.Influence.Internal
{
	// As AlignmentInfluence, the norm of the direction vector indicates
	// how strongly your grunt wants to reach that direction,
	// but also how fast it tries to converge towards that direction
	//
	public class AnalogInputInfluence : DirectedMotionInfluence
	{
		public Vector2D Input = Vector2D.Zero;

		public AnalogInputInfluence()
		{
		}

		public override void Evaluate(IMovingObject grunt)
		{
			// ComputeDirectedMotion returns early on a zero Input, so it then sets neither Force
			// nor Torque.
			base.Evaluate(grunt);

			ComputeDirectedMotion(grunt, this.Input);
		}
	}
}
