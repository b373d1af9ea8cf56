/*
 * Holds an axis-aligned box of cells with half-open extents, so X2 and Y2 lie just past it. It
 * answers point containment, overlap and edge-contact tests on X and Y only. Z and Depth are
 * stored and compared in Equals but take no part in those tests.
 */
using System;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A box of whole cells: X/Y/Z is the first cell, Width/Height/Depth the number of cells along each axis.
    /// </summary>
    [Serializable]
    public class Rectangle2D
    {
        /// <summary>
        /// Gives a flat box on layer Z = 0 with a Depth of one.
        /// </summary>
        public Rectangle2D(int x, int y, int width, int height) : this(x, y, width, height, 0, 1)
        {
        }

        public Rectangle2D(int x, int y, int width, int height, int z, int depth)
        {
            Reset(x, y, width, height, z, depth);
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Z { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Depth { get; set; }

        /// <summary>First column after the rectangle.</summary>
        public int X2
        {
            get { return X + Width; }
        }

        /// <summary>First row after the rectangle.</summary>
        public int Y2
        {
            get { return Y + Height; }
        }

        public int Area
        {
            get { return Width * Height; }
        }

        public void Reset(int x, int y, int width, int height, int z, int depth)
        {
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Height = height;
            Depth = depth;
        }

        public bool Contains(int x, int y)
        {
            // Half-open test: for X = 2 and Width = 3, columns 2, 3 and 4 are inside, and column 5
            // (X2) is not.
            return x >= X && x < X2 && y >= Y && y < Y2;
        }

        public bool Contains(Cell cell)
        {
            return cell != null && Contains(cell.X, cell.Y);
        }

        public bool Intersects(Rectangle2D other)
        {
            // The comparisons are strict, so boxes that only share an edge do not intersect: for
            // [0,0,2x2] and [2,0,2x2], other.X < X2 is 2 < 2, which is false.
            return other != null && other.X < X2 && X < other.X2 && other.Y < Y2 && Y < other.Y2;
        }

        /// <summary>Whether the two rectangles overlap or share a piece of an edge (touching corners only is no contact).</summary>
        public bool HasContact(Rectangle2D other)
        {
            if (other == null)
            {
                return false;
            }
            // An overlap is negative for a gap, zero for a shared line and positive for a shared
            // area. For [0,0,2x2] and [2,1,2x2], xOverlap = 2 - 2 = 0 and yOverlap = 2 - 1 = 1, so
            // the boxes touch along an edge. At a bare corner both are zero and the result is
            // false.
            int xOverlap = Math.Min(X2, other.X2) - Math.Max(X, other.X);
            int yOverlap = Math.Min(Y2, other.Y2) - Math.Max(Y, other.Y);
            return (xOverlap >= 0 && yOverlap > 0) || (xOverlap > 0 && yOverlap >= 0);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Rectangle2D;
            return other != null && other.X == X && other.Y == Y && other.Z == Z && other.Width == Width
                && other.Height == Height && other.Depth == Depth;
        }

        public override int GetHashCode()
        {
            return X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24) ^ Z;
        }

        public override string ToString()
        {
            return "[" + X + ", " + Y + ", " + Width + " x " + Height + "]";
        }
    }
}
