/*
 * A push along a moving segment from an anchor to a head. Points near the segment are pushed in a
 * direction blended from the segment's own direction at the anchor end to the head's facing at the
 * head end. The push weakens with squared distance from the segment and lasts for the given
 * duration or until Stop is called.
 */
using System;
using Vectrics;

namespace Horde.Game.Influence.External
{
	public class Swing : TemporaryExternalInfluence
	{
		bool _done;
		IPositionProvider _anchor;
		IPositionDirectionProvider _head;

		public float _force = 5000;
		public float _margin = 5.0f;
		public float _falloff = 1.0f;

		public Swing(IPositionProvider anchor, IPositionDirectionProvider head, float force, float falloff, float duration)
			: base(duration)
		{
			_anchor = anchor;
			_head = head;
			_force = force;
			_falloff = falloff;
		}

		public override Vector2D EvaluateAtPosition(IPositionProvider sample)
		{
			LineSegment2D segment = new LineSegment2D(_anchor.Position, _head.Position);

			Vector2D snapped = segment.Snapped(sample.Position);
			Vector2D delta = segment.SnapDelta(sample.Position);

			float distance = delta.Length;
			// t is how far along the segment the nearest point lies, 0 at the anchor and 1 at the
			// head. It sets the mix of the two directions.
			float t = segment.Start.Distance(snapped) / segment.Length;

			Vector2D direction = CgMath.Lerp(segment.Direction, _head.Direction, t);

			// Clamped at 0, so only samples on the side the push direction points away from are
			// affected.
			float dot = Math.Max(0, -delta.SafeNormalized().Dot(direction));
			// Equals 1 on the segment and halves where _falloff times the squared distance is 1,
			// for example at distance 1 with _falloff 1.
			float falloff = 1 / (1 + _falloff * delta.LengthSquared);

			return _force * direction * dot * falloff;
		}

		public Vector2D Direction
		{
			get
			{
				Vector2D delta = _head.Position - _anchor.Position;
				// Averages the segment's direction and the head's facing.
				return (delta.SafeNormalized() + _head.Direction).Normalized();
			}
		}

		public override Rectangle2D Bounds
		{
			get
			{
				Rectangle2D bounds = Rectangle2D.FromPoints(_anchor.Position, _head.Position);
				// _margin widens the anchor-to-head box so samples just beside the segment still
				// fall inside.
				bounds.Expand(_margin);
				return bounds;
			}
		}

		public void Stop()
		{
			_done = true;
		}

		public override bool IsDone
		{
			get { return _done || base.IsDone; }
		}
	}
}
