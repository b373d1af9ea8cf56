using System;

namespace Vectrics
{
    public struct LineSegment2D
    {
        public Vector2D Start;
        public Vector2D End;

        public LineSegment2D(Vector2D start, Vector2D end)
        {
            Start = start;
            End = end;
        }

        public Vector2D Delta { get { return End - Start; } }
        public float Length { get { return Delta.Length; } }

        /// <summary>
        /// The unit direction from Start to End (zero for a point).
        /// </summary>
        public Vector2D Direction { get { return Delta.SafeNormalized(); } }

        /// <summary>
        /// The point at the fraction t of the way from Start to End.
        /// </summary>
        public Vector2D Sample(float t)
        {
            return Start + Delta * t;
        }

        /// <summary>
        /// The fraction (clamped to [0, 1]) of the segment's point nearest to the given point.
        /// </summary>
        public float Project(Vector2D point)
        {
            Vector2D delta = Delta;
            float lengthSquared = delta.LengthSquared;
            if (lengthSquared <= 0f)
                return 0f;
            return CgMath.Saturate((point - Start).Dot(delta) / lengthSquared);
        }

        /// <summary>
        /// The point of the segment nearest to the given point.
        /// </summary>
        public Vector2D Snapped(Vector2D point)
        {
            return Sample(Project(point));
        }

        /// <summary>
        /// The vector from the given point to the segment's nearest point.
        /// </summary>
        public Vector2D SnapDelta(Vector2D point)
        {
            return Snapped(point) - point;
        }

        public float Distance(Vector2D point)
        {
            return SnapDelta(point).Length;
        }

        public float DistanceSquared(Vector2D point)
        {
            return SnapDelta(point).LengthSquared;
        }

        /// <summary>
        /// Finds the crossing point of two segments. Parallel segments intersect only when they
        /// overlap; the point given then is the first shared point along this segment.
        /// </summary>
        public bool Intersects(LineSegment2D other, out Vector2D point)
        {
            Vector2D r = Delta;
            Vector2D s = other.Delta;
            Vector2D qp = other.Start - Start;
            float denominator = r.Cross(s);
            if (Math.Abs(denominator) < 1e-9f)
            {
                point = Vector2D.Zero;
                if (Math.Abs(qp.Cross(r)) > 1e-6f)
                    return false;
                // Collinear: look for a shared point.
                foreach (var candidate in new[] { other.Start, other.End, Start, End })
                {
                    if (DistanceSquared(candidate) < 1e-10f && other.DistanceSquared(candidate) < 1e-10f)
                    {
                        point = candidate;
                        return true;
                    }
                }
                return false;
            }
            float t = qp.Cross(s) / denominator;
            float u = qp.Cross(r) / denominator;
            point = Sample(t);
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        public bool Intersects(LineSegment2D other)
        {
            Vector2D point;
            return Intersects(other, out point);
        }

        /// <summary>
        /// The smallest squared distance between two segments (0 when they cross).
        /// </summary>
        public float DistanceSquared(LineSegment2D other)
        {
            if (Intersects(other))
                return 0f;
            return Math.Min(
                Math.Min(DistanceSquared(other.Start), DistanceSquared(other.End)),
                Math.Min(other.DistanceSquared(Start), other.DistanceSquared(End)));
        }

        public float Distance(LineSegment2D other)
        {
            return (float)Math.Sqrt(DistanceSquared(other));
        }

        public LineSegment2D Translated(float x, float y)
        {
            Vector2D offset = new Vector2D(x, y);
            return new LineSegment2D(Start + offset, End + offset);
        }

        public Rectangle2D CalculateAABB(float margin = 0f)
        {
            return Rectangle2D.FromPoints(Start, End).Expanded(margin);
        }

        public override string ToString()
        {
            return Start + " -> " + End;
        }
    }
}
