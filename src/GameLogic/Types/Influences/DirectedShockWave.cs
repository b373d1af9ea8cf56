/*
 * A push that expands from its origin over the influence's duration. Points up to the current
 * radius are pushed straight away from the origin, only inside a forward cone. The push weakens as
 * the ring grows toward its full range.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class DirectedShockWave : TemporaryExternalInfluence
	{
		IPositionDirectionProvider _origin;
		float _radius;
		float _maxRange;
		float _spread;

		public float _force = 40000;

		public DirectedShockWave(IPositionDirectionProvider origin, float force, float range, float spread, float duration)
			: base(duration)
		{
			_force = force;
			_origin = origin;
			_maxRange = range;
			_spread = spread;
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			Vector2D delta = sample.Position - _origin.Position;

			// Range factor
			float scale = 1 - _radius / _maxRange;

			// scale is 1 at the start and 0 at full range. Once time passes the duration, Progress
			// exceeds 1, scale turns negative, and nothing is pushed.
			if (scale < 0) return Vector2D.Zero;

			float distance = delta.Length;

			// Before the first Update _radius is 0, so this check returns zero for every sample
			// and the division below never divides by a zero radius.
			if (distance > _radius || distance <= 0) return Vector2D.Zero;

			// d places the sample within the ring, 0 at the origin and 1 at the rim. The unit wave
			// is 0 at both ends and 0.5 at d 0.5.
			float d = distance / _radius;

			// Bounce factor
			float force = SampleUnitWave(CgMath.Saturate(d));

			float cos = delta.Dot(_origin.Direction) / distance;
			float spreadFactor = CgMath.Smoothstep(1 - 2 * _spread, 1 - _spread, cos);

			// Dividing delta by distance makes it a unit vector, so the magnitude is just the
			// product of the factors.
			return (force * scale * spreadFactor * _force / distance) * delta;
		}

		public override Rectangle2D Bounds
		{
			get { return Rectangle2D.FromCenterRadius(_origin.Position, _radius); }
		}

		private float SampleUnitWave(float t)
		{
			return (float)(Math.Sin(t * Math.PI) * t);
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			_radius = Progress * _maxRange;
		}
	}
}
