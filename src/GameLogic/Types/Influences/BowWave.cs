/*
 * A continuous push that fans out from a moving origin. Points within range and inside a forward
 * cone are pushed away from the origin, turned 30 degrees to one side. It keeps running until Stop
 * is called, and IsDone turns true once the fade-out time after that call has passed.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class BowWave : ExternalInfluence
	{
		IPositionDirectionProvider _origin;
		float _time;
		float _duration;
		float _range;
		float _spread;

		public float _force = 10000;

		public BowWave(IPositionDirectionProvider source, float force, float range, float spread)
		{
			_force = force;
			_origin = source;
			_duration = -1;
			_range = range;
			_spread = spread;
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			Vector2D delta = sample.Position - _origin.Position;
			float distance = delta.Length;

			// Evaluate the distance factor
			if (distance < 0.1f || distance > _range)
			{
				return Vector2D.Zero;
			}
			// Falls from 1 inside half the range to 0 at the edge on the usual smoothstep ramp.
			// For example, with range 10 the push is full up to distance 5 and gone at 10.
			float distanceScale = CgMath.Smoothstep(_range, _range * 0.5f, distance);

			if (distanceScale <= 0)
			{
				return Vector2D.Zero;
			}

			// Evaluate the angle factor
			Vector2D direction = delta / distance;
			float dot = direction.Dot(_origin.Direction);

			// This is a cone test on the cosine of the angle from the facing. With spread 0.1 the
			// factor is 0 at a dot of 0.8 or less and 1 at 0.9 or more.
			float angleScale = CgMath.Smoothstep(1 - 2 * _spread, 1 - _spread, dot);

			if (angleScale <= 0)
			{
				return Vector2D.Zero;
			}

			// Compute the final force
			float cross = delta.Cross(_origin.Direction);

			direction.RotateDegree(Math.Sign(cross) * -30);

			return angleScale * distanceScale * _force * direction;
		}

		public override Rectangle2D Bounds
		{
			get { return Rectangle2D.FromCenterRadius(_origin.Position, _range); }
		}

		private float SampleUnitWave(float t)
		{
			return (float)(Math.Sin(t * Math.PI) * t);
		}

		public override void Update(float dt)
		{
			_time += dt;
		}

		public override bool IsDone
		{
			get { return _duration > 0 && _time > _duration; }
		}

		/// <summary>
		/// Marks IsDone to turn true fadeOut seconds after the current time. The force computed by
		/// EvaluateAtPosition does not depend on the time.
		/// </summary>
		public void Stop(float fadeOut)
		{
			_duration = _time + fadeOut;
		}
	}
}
