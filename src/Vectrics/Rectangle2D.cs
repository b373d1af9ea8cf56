using System;

namespace Vectrics
{
    /// <summary>
    /// An axis aligned rectangle: the corner of the smallest coordinates (TopLeft on the Y-down
    /// plane) and a size that is never negative.
    /// </summary>
    public struct Rectangle2D : IEquatable<Rectangle2D>
    {
        public Vector2D Position;
        public Vector2D Size;

        public Rectangle2D(Vector2D position, Vector2D size)
        {
            Position = position;
            Size = size;
            if (Size.X < 0f)
            {
                Position.X += Size.X;
                Size.X = -Size.X;
            }
            if (Size.Y < 0f)
            {
                Position.Y += Size.Y;
                Size.Y = -Size.Y;
            }
        }

        public Rectangle2D(float x, float y, float width, float height)
            : this(new Vector2D(x, y), new Vector2D(width, height))
        {
        }

        /// <summary>
        /// The ground covered by a box of park cells (a cell is one unit square, at its X and Y).
        /// </summary>
        public Rectangle2D(GalsaNia.Core.Game.Rectangle2D cells)
            : this(cells.X, cells.Y, cells.Width, cells.Height)
        {
        }

        public static Rectangle2D Zero { get { return new Rectangle2D(Vector2D.Zero, Vector2D.Zero); } }

        public static Rectangle2D FromCenterRadius(Vector2D center, float radius)
        {
            return new Rectangle2D(new Vector2D(center.X - radius, center.Y - radius), new Vector2D(2f * radius, 2f * radius));
        }

        public static Rectangle2D FromPoints(Vector2D a, Vector2D b)
        {
            return new Rectangle2D(a, b - a);
        }

        public float Left { get { return Position.X; } }
        public float Top { get { return Position.Y; } }
        public float Right { get { return Position.X + Size.X; } }
        public float Bottom { get { return Position.Y + Size.Y; } }
        public float Width { get { return Size.X; } }
        public float Height { get { return Size.Y; } }
        public float Area { get { return Size.X * Size.Y; } }
        public Vector2D TopLeft { get { return Position; } }
        public Vector2D BottomRight { get { return Position + Size; } }
        public Vector2D Center { get { return Position + 0.5f * Size; } }

        public bool Contains(Vector2D point)
        {
            return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
        }

        public bool Contains(Rectangle2D other)
        {
            return other.Left >= Left && other.Right <= Right && other.Top >= Top && other.Bottom <= Bottom;
        }

        public bool Overlaps(Rectangle2D other)
        {
            return other.Left <= Right && other.Right >= Left && other.Top <= Bottom && other.Bottom >= Top;
        }

        public bool Overlaps(LineSegment2D line)
        {
            return DistanceSquared(line) <= 0f;
        }

        /// <summary>
        /// The point of the rectangle nearest to the given point.
        /// </summary>
        public Vector2D Snapped(Vector2D point)
        {
            return new Vector2D(CgMath.Clamp(point.X, Left, Right), CgMath.Clamp(point.Y, Top, Bottom));
        }

        public float DistanceSquared(Vector2D point)
        {
            return Snapped(point).DistanceSquared(point);
        }

        public float DistanceSquared(LineSegment2D line)
        {
            if (Contains(line.Start) || Contains(line.End))
                return 0f;
            Vector2D tl = TopLeft;
            Vector2D tr = new Vector2D(Right, Top);
            Vector2D br = BottomRight;
            Vector2D bl = new Vector2D(Left, Bottom);
            float best = float.MaxValue;
            foreach (var edge in new[] { new LineSegment2D(tl, tr), new LineSegment2D(tr, br), new LineSegment2D(br, bl), new LineSegment2D(bl, tl) })
            {
                best = Math.Min(best, edge.DistanceSquared(line));
            }
            return best;
        }

        /// <summary>
        /// Grows the rectangle by the margin on every side (a negative margin shrinks it, down to its center).
        /// </summary>
        public void Expand(float margin)
        {
            this = Expanded(margin);
        }

        /// <summary>
        /// Grows the rectangle by x on its left and right sides and by y on its top and bottom.
        /// </summary>
        public void Expand(float x, float y)
        {
            this = Expanded(x, y);
        }

        public Rectangle2D Expanded(float margin)
        {
            return Expanded(margin, margin);
        }

        private Rectangle2D Expanded(float x, float y)
        {
            float width = Math.Max(0f, Size.X + 2f * x);
            float height = Math.Max(0f, Size.Y + 2f * y);
            Vector2D center = Center;
            return new Rectangle2D(new Vector2D(center.X - 0.5f * width, center.Y - 0.5f * height), new Vector2D(width, height));
        }

        /// <summary>
        /// Grows the rectangle outwards to the nearest multiples of the grid spacing.
        /// </summary>
        public void ExpandToGrid(float spacing)
        {
            if (spacing <= 0f)
                return;
            float left = (float)Math.Floor(Left / spacing) * spacing;
            float top = (float)Math.Floor(Top / spacing) * spacing;
            float right = (float)Math.Ceiling(Right / spacing) * spacing;
            float bottom = (float)Math.Ceiling(Bottom / spacing) * spacing;
            this = new Rectangle2D(new Vector2D(left, top), new Vector2D(right - left, bottom - top));
        }

        /// <summary>
        /// The common part of both rectangles (a zero sized rectangle at the nearest point when they
        /// do not overlap).
        /// </summary>
        public Rectangle2D Intersection(Rectangle2D other)
        {
            float left = Math.Max(Left, other.Left);
            float top = Math.Max(Top, other.Top);
            float right = Math.Min(Right, other.Right);
            float bottom = Math.Min(Bottom, other.Bottom);
            return new Rectangle2D(new Vector2D(left, top), new Vector2D(Math.Max(0f, right - left), Math.Max(0f, bottom - top)));
        }

        /// <summary>
        /// Shrinks the rectangle to its common part with the bounds.
        /// </summary>
        public void Constrain(Rectangle2D bounds)
        {
            this = Intersection(bounds);
        }

        /// <summary>
        /// The smallest rectangle holding both.
        /// </summary>
        public static Rectangle2D Union(Rectangle2D a, Rectangle2D b)
        {
            float left = Math.Min(a.Left, b.Left);
            float top = Math.Min(a.Top, b.Top);
            float right = Math.Max(a.Right, b.Right);
            float bottom = Math.Max(a.Bottom, b.Bottom);
            return new Rectangle2D(new Vector2D(left, top), new Vector2D(right - left, bottom - top));
        }

        /// <summary>
        /// The rectangle grown to hold the point.
        /// </summary>
        public static Rectangle2D operator +(Rectangle2D rect, Vector2D point)
        {
            return Union(rect, new Rectangle2D(point, Vector2D.Zero));
        }

        public static Rectangle2D operator +(Rectangle2D a, Rectangle2D b)
        {
            return Union(a, b);
        }

        public static bool operator ==(Rectangle2D a, Rectangle2D b)
        {
            return a.Position == b.Position && a.Size == b.Size;
        }

        public static bool operator !=(Rectangle2D a, Rectangle2D b)
        {
            return !(a == b);
        }

        public bool Equals(Rectangle2D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Rectangle2D && this == (Rectangle2D)obj;
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode() * 397 ^ Size.GetHashCode();
        }

        public override string ToString()
        {
            return "[" + Position + " " + Size + "]";
        }
    }
}
