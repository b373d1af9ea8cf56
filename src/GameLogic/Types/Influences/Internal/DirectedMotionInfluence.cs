/*
 * Turns a desired direction into a driving force and a turning torque for a moving object, using
 * tuning values from its body description. Subclasses call ComputeDirectedMotion with the wanted
 * direction, whose length scales both results. A zero direction leaves Force and Torque untouched.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.Internal
{
	// A directed linear motion meant to be applied on input (run) and output (fall down) bodies
	//
	public abstract class DirectedMotionInfluence : InternalInfluence
	{
		/// <summary>
		/// Values of 0 or below fall back to the description's DefaultMotionSpeed.
		/// </summary>
		public float MotionSpeed = -1;

		protected DirectedMotionInfluence()
		{
		}

		protected void ComputeDirectedMotion(IMovingObject grunt, Vector2D targetDirection)
		{
			if (targetDirection == Vector2D.Zero)
			{
				return;
			}

			BodyDesc desc = grunt.Description;

			// Compute the linear part
			Vector2D dir = targetDirection.Normalized();

			float alignFactor = desc.ForceAlignmentFactor;
			float freeFactor = 1 - alignFactor;
			float alignMin = desc.ForceMinAlignment;
			float alignMax = desc.ForceMaxAlignment;

			// Facing away from the target lowers the force to freeFactor. For example,
			// ForceAlignmentFactor 0.6 gives 0.4 when misaligned and 1 when aligned.
			float alignement = freeFactor + alignFactor * CgMath.Smoothstep(alignMin, alignMax, grunt.Direction.Dot(dir));

			float velocity = grunt.Body.Velocity.Dot(dir);

			float localSpeed = ((this.MotionSpeed > 0) ? MotionSpeed : desc.DefaultMotionSpeed);

			// Throttles by forward speed. At half the motion speed, 1 - 0.5^4 gives about 0.94; at
			// full speed or above it gives 0. Moving backward counts as zero speed, so the factor
			// stays at 1.
			float directionFactor = (float)CgMath.Saturate(1 - Math.Pow(Math.Max(velocity, 0f) / localSpeed, 4));

			this.Force = directionFactor * alignement * targetDirection * desc.MotionForce;

			// Compute the angular part
			float delta = Angle.ConeAngleRadian(grunt.Direction, dir);

			float torqueFactor =
					targetDirection.Length
					* Math.Sign(delta)
					* CgMath.Linstep(desc.TorqueMinAngle, desc.TorqueMaxAngle, Math.Abs(delta));

			Torque = torqueFactor * desc.MotionTorque;
		}
	}
}
