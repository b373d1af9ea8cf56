/*
 * An expanding circular push. Over the influence's duration the radius grows to its maximum, and
 * points inside it are pushed straight away from the origin. The strength fades as the wave grows.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class RadialShockWave : TemporaryExternalInfluence
	{
		IPositionProvider _origin;
		float _radius;		// internal
		float _maxRadius;

		public float _force = 20000;

		public RadialShockWave(IPositionProvider pos, float force, float range, float duration)
			: base(duration)
		{
			_force = force;
			_origin = pos;
			_maxRadius = range;
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			// scale drops from 1 to 0 as the radius reaches _maxRadius, and turns negative once
			// time passes the duration.
			float scale = 1 - _radius / _maxRadius;

			if (scale < 0) return Vector2D.Zero;

			Vector2D delta = sample.Position - _origin.Position;
			float distance = delta.Length;

			// Points closer than 0.25 are skipped, which keeps the division by distance finite. A
			// zero radius before the first Update also returns zero here.
			if (distance > _radius || distance < 0.25f) return Vector2D.Zero;

			float d = distance / _radius;
			// The wave is 0 at the centre and at the rim and 0.5 halfway out.
			float force = SampleUnitWave(CgMath.Saturate(d));

			return force * scale * _force / distance * delta;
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

			_radius = Progress * _maxRadius;
		}
	}
}
