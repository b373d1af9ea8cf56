using System;
using Vectrics;

namespace Horde.Game.Influence.Internal
{
	// A directed influence attempt to align the grunt body with a given direction vector
	// The direction's norm determines how strongly it wants
	//
	public class AlignmentInfluence : InternalInfluence
	{
		public Vector2D Direction = Vector2D.Zero;
		public float TorqueScale = 1;
		public float AngularDeltaZero = (float)(Math.PI / 20);
		public float AngularDeltaOne = (float)(Math.PI / 2);

		public AlignmentInfluence()
		{
		}

		public AlignmentInfluence(float forceScale, float torqueScale)
		{
			this.TorqueScale = torqueScale;
		}

		public override void Evaluate(IMovingObject grunt)
		{
			base.Evaluate(grunt);

			float max = grunt.Description.MotionTorque;

			float delta = Angle.ConeAngleRadian(grunt.Direction, Direction);
			// Torque ramps linearly from zero at pi/20 (9 degrees) to full at pi/2 (90 degrees).
			// Its sign follows delta.
			float sign = Math.Sign(delta) * CgMath.Linstep(AngularDeltaZero, AngularDeltaOne, Math.Abs(delta));

			// Scaled by the length of Direction, so a zero Direction yields zero torque.
			this.Torque = sign * this.Direction.Length * this.TorqueScale * grunt.Description.MotionTorque;
		}
	}
}
