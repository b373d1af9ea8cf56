/*
 * Interns grid coordinates. GetCell packs x, y and z into one long key and returns the cached
 * instance for that key, creating it on first request, so callers normally share one object per
 * coordinate triple. The float overloads floor each coordinate before the lookup, and Translated
 * goes through the same cache. Equality, hashing and ordering use the coordinates rather than the
 * reference, and distances look only at X and Y.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A cell of the park grid. Cells are shared: GetCell returns the same instance for the same coordinates.
    /// </summary>
    [Serializable]
    public class Cell : IEquatable<Cell>, IComparable<Cell>
    {
        /// <summary>
        /// Cache of every cell ever requested, keyed by the packed coordinates; nothing in this
        /// class ever removes an entry.
        /// </summary>
        private static readonly Dictionary<long, Cell> _cells = new Dictionary<long, Cell>();
        private static readonly object _lock = new object();

        private Cell(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Z { get; private set; }

        public static Cell GetCell(int x, int y)
        {
            return GetCell(x, y, 0);
        }

        public static Cell GetCell(int x, int y, int z)
        {
            // x fills the top 24 bits, y the next 24 and z the low 16, each masked to that width:
            // (1, 2, 3) gives (1 << 40) | (2 << 16) | 3.
            long key = ((long)(x & 0xFFFFFF) << 40) | ((long)(y & 0xFFFFFF) << 16) | (long)(z & 0xFFFF);
            // Lookup and insert happen under one lock because the cache is static and Dictionary
            // is not safe for concurrent writes; the lock also stops two threads from making
            // separate instances for the same key.
            lock (_lock)
            {
                Cell cell;
                if (!_cells.TryGetValue(key, out cell))
                {
                    cell = new Cell(x, y, z);
                    _cells[key] = cell;
                }
                return cell;
            }
        }

        public static Cell GetCell(float x, float y)
        {
            // Flooring, unlike a cast, rounds negatives down: -0.5 goes to cell -1, not 0.
            return GetCell((int)Math.Floor(x), (int)Math.Floor(y), 0);
        }

        public static Cell GetCell(float x, float y, float z)
        {
            return GetCell((int)Math.Floor(x), (int)Math.Floor(y), (int)Math.Floor(z));
        }

        public Cell Translated(int dx, int dy)
        {
            return GetCell(X + dx, Y + dy, Z);
        }

        public Cell Translated(int dx, int dy, int dz)
        {
            return GetCell(X + dx, Y + dy, Z + dz);
        }

        /// <summary>Euclidean distance between the two cells on the ground plane.</summary>
        public float Distance(Cell other)
        {
            return (float)Math.Sqrt(DistanceSquared(other));
        }

        public int DistanceSquared(Cell other)
        {
            // Z is ignored: (0, 0, 0) and (3, 4, 9) are 25 apart squared, so Distance gives 5.
            int dx = X - other.X;
            int dy = Y - other.Y;
            return dx * dx + dy * dy;
        }

        public int DistanceSqr(Cell other)
        {
            return DistanceSquared(other);
        }

        public static bool operator ==(Cell a, Cell b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            // Compares coordinates rather than references, so a Cell instance that did not come
            // from the cache still equals the cached one with the same X, Y and Z.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Cell a, Cell b)
        {
            return !(a == b);
        }

        public bool Equals(Cell other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Cell);
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as ==, so equal cells hash alike; (1, 0, 0) hashes to
            // 397.
            return (X * 397) ^ (Y * 7919) ^ Z;
        }

        /// <summary>Orders by row (Y), then column (X), then height (Z).</summary>
        public int CompareTo(Cell other)
        {
            if (ReferenceEquals(other, null))
            {
                // A null other sorts before every cell.
                return 1;
            }
            // Row comes first: (5, 0) sorts before (0, 1).
            int result = Y.CompareTo(other.Y);
            if (result == 0)
            {
                result = X.CompareTo(other.X);
            }
            if (result == 0)
            {
                result = Z.CompareTo(other.Z);
            }
            return result;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }
}
