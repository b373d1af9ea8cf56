/*
 * A sweeping push around its origin. A cone of the given spread rotates across _angle degrees
 * centred on the origin's facing as Progress goes from 0 to 1. Samples inside the cone and within
 * range are pushed along the outward line turned BaseRotation degrees, the same way the sweep
 * turns.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class Swipe : TemporaryExternalInfluence
	{
		IPositionDirectionProvider _origin;

		float _range;
		float _angle;
		float _spread;

		private float _force = 5000;
		public float BaseRotation = 80;

		public Swipe(IPositionDirectionProvider source, float force, float range, float spread, float angle, float duration)
			: base(duration)
		{
			_force = force;
			_origin = source;
			_range = range;
			_angle = angle;
			_spread = spread;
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

			Vector2D dir = delta / distance;
			// Direction

			Vector2D inner = dir.RotatedDegree(BaseRotation * Math.Sign(_angle));


			// Strength over distance is 0 at the origin and at the range edge, and 0.5 halfway
			// out.
			float rangeFactor = SampleUnitWave(CgMath.Saturate(distance / _range));

			// Angular factor
			float dot = _origin.Direction.RotatedDegree(-0.5f * _angle + _angle * Progress).Dot(dir);
			// The cone's axis starts at -_angle/2 from the facing and ends at +_angle/2. For
			// example, an angle of 90 sweeps from -45 to +45 degrees.
			float angleFactor = CgMath.Smoothstep(1 - 2 * _spread, 1 - _spread, dot);

			// Time factor
			float timeFactor = 1;

			return
				timeFactor * rangeFactor * angleFactor
				* _force * inner;
		}

		public override Rectangle2D Bounds
		{
			get { return Rectangle2D.FromCenterRadius(_origin.Position, _range); }
		}

		private float SampleUnitWave(float t)
		{
			return (float)(Math.Sin(t * Math.PI) * t);
		}
	}
}
