/*
 * A swirl around a moving origin. Samples within range are pushed along the outward line rotated
 * by the given angle, for example 90 for a sideways push around the centre. The strength is shaped
 * over distance and over the duration.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class Vortex : TemporaryExternalInfluence
	{
		IPositionProvider _origin;
		float _range;
		float _angle;		// In Degrees

		public float _force = 5000;


		public Vortex(IPositionProvider source, float force, float range, float angleDegree, float duration)
			: base(duration)
		{
			_force = force;
			_origin = source;
			_range = range;
			_angle = angleDegree;
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			// Range factor
			Vector2D delta = sample.Position - _origin.Position;
			float distance = delta.Length;

			if (distance < 0.25f || distance > _range)
			{
				return Vector2D.Zero;
			}

			Vector2D inner = delta.Normalized().RotatedDegree(_angle);

			// The time factor uses 1 - Progress, so it is zero at both the start and the end and
			// 0.5 at the midpoint.
			float rangeFactor = SampleUnitWave(CgMath.Saturate(distance / _range));

			// Final force
			return SampleUnitWave(CgMath.Saturate(1 - this.Progress)) * rangeFactor * _force * inner;

		}

		private float SampleUnitWave(float t)
		{
			return (float)(Math.Sin(t * Math.PI) * t);
		}

		public override Rectangle2D Bounds
		{
			get { return Rectangle2D.FromCenterRadius(_origin.Position, _range); }
		}

		public void Stop()
		{
			// Setting Time to Duration makes Progress 1, so the force drops to zero at once.
			// IsDone needs Time strictly past Duration, so it turns true on the next Update with a
			// positive step.
			Time = Duration;
		}
	}
}
