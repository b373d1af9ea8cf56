/*
 * A push along a ray cast from a moving origin in its facing direction, Range units long. Points
 * within _width of that segment are pushed along the ray's direction, turned 30 degrees to one
 * side. It runs until Stop sets a finish time, and IsDone turns true once that time has passed.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class ForceRay : ExternalInfluence
	{
		IPositionDirectionProvider _origin;

		// internal
		float _time;
		float _duration;
		float _width;
		float _range;

		public float _force = 10000;

		public ForceRay(IPositionDirectionProvider source, float force, float width, float range)
		{
			_force = force;
			_origin = source;
			_duration = -1;
			_width = width;
			_range = range;
		}

		public float Range
		{
			get { return _range; }
			set { _range = value; }
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			LineSegment2D line = new LineSegment2D(
				_origin.Position,
				_origin.Position + _origin.Direction * _range);

			// The length of this offset is the sample's distance from the nearest point on the
			// segment, including past either end.
			Vector2D delta = line.SnapDelta(sample.Position);

			float distance = delta.Length;

			// Evaluate the distance factor
			if (distance > _width)
			{
				return Vector2D.Zero;
			}

			// Full strength within half the width, fading to 0 at the width. For example, width 2
			// gives full push up to distance 1 and none at 2.
			float distanceScale = CgMath.Smoothstep(_width, _width * 0.5f, distance);

			if (distanceScale <= 0)
			{
				return Vector2D.Zero;
			}

			// Compute the final force
			float cross = delta.Cross(_origin.Direction);

			// The push follows the ray, not the offset. The sign of the cross product picks which
			// way it is turned by 30 degrees, and a sample exactly on the line gets no rotation.
			Vector2D direction = _origin.Direction.RotatedDegree(Math.Sign(cross) * -30);

			return distanceScale * _force * direction;
		}

		public override Rectangle2D Bounds
		{
			// Range plus width covers the whole segment and the band around it.
			get { return Rectangle2D.FromCenterRadius(_origin.Position, _range + _width); }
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

		public void Stop(float fadeOut)
		{
			_duration = _time + fadeOut;
		}
	}
}
