/*
 * Holds a mutable set of grid cells in a HashSet, so duplicates collapse, and offers ways to fill
 * it with boxes, move or turn it, and query it. Translate and RotateAround rebuild the whole set
 * from the transformed cells. The neighbour queries look only within each cell's own height, while
 * GetLargestRectangles flattens everything to height 0. SerializeCompact and DeserializeCompact
 * work as a pair: the reader expects exactly the run layout the writer produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A set of cells (the shape an entity occupies, a border, an area...), with the spatial queries on it.
    /// </summary>
    [Serializable]
    public class CellSet : IEnumerable<Cell>
    {
        private readonly HashSet<Cell> _cells;

        public CellSet()
        {
            _cells = new HashSet<Cell>();
        }

        public CellSet(int x, int y, int width, int height) : this()
        {
            Add(x, y, width, height);
        }

        public CellSet(int x, int y, int width, int height, int z, int depth) : this()
        {
            Add(x, y, width, height, z, depth);
        }

        public CellSet(IEnumerable<Cell> cells) : this()
        {
            Add(cells);
        }

        public int Count
        {
            get { return _cells.Count; }
        }

        /// <summary>The smallest box holding every cell (an empty box for an empty set).</summary>
        public Rectangle2D Bounds
        {
            get
            {
                if (_cells.Count == 0)
                {
                    // An empty set reports a box at the origin with zero size on every axis.
                    return new Rectangle2D(0, 0, 0, 0, 0, 0);
                }
                int minX = int.MaxValue, minY = int.MaxValue, minZ = int.MaxValue;
                int maxX = int.MinValue, maxY = int.MinValue, maxZ = int.MinValue;
                foreach (var cell in _cells)
                {
                    minX = Math.Min(minX, cell.X);
                    minY = Math.Min(minY, cell.Y);
                    minZ = Math.Min(minZ, cell.Z);
                    maxX = Math.Max(maxX, cell.X);
                    maxY = Math.Max(maxY, cell.Y);
                    maxZ = Math.Max(maxZ, cell.Z);
                }
                // Sizes are inclusive spans: cells at X 2 and 4 give width 3, and a single cell
                // gives 1 on each axis.
                return new Rectangle2D(minX, minY, maxX - minX + 1, maxY - minY + 1, minZ, maxZ - minZ + 1);
            }
        }

        public void Add(int x, int y, int width, int height)
        {
            // The four-argument box lies at height 0 with depth 1.
            Add(x, y, width, height, 0, 1);
        }

        public void Add(int x, int y, int width, int height, int z, int depth)
        {
            // Fills x to x+width-1, y to y+height-1 and z to z+depth-1. A zero or negative size
            // adds nothing, and cells already present are ignored.
            for (int i = x; i < x + width; i++)
            {
                for (int j = y; j < y + height; j++)
                {
                    for (int k = z; k < z + depth; k++)
                    {
                        _cells.Add(Cell.GetCell(i, j, k));
                    }
                }
            }
        }

        public void Add(Cell cell)
        {
            if (cell != null)
            {
                _cells.Add(cell);
            }
        }

        public void Add(IEnumerable<Cell> cells)
        {
            foreach (var cell in cells)
            {
                Add(cell);
            }
        }

        public bool Remove(Cell cell)
        {
            return cell != null && _cells.Remove(cell);
        }

        public void Remove(IEnumerable<Cell> cells)
        {
            // Copies the input first, so passing this set itself, or a query over it, does not
            // change the HashSet while it is being enumerated.
            foreach (var cell in cells.ToList())
            {
                Remove(cell);
            }
        }

        public bool Contains(Cell cell)
        {
            return cell != null && _cells.Contains(cell);
        }

        public bool Intersects(IEnumerable<Cell> other)
        {
            // A null sequence intersects nothing; otherwise the result is true as soon as one of
            // its cells is in this set.
            return other != null && other.Any(Contains);
        }

        public CellSet Clone()
        {
            // The copy has its own HashSet but holds the same shared Cell instances.
            return new CellSet(_cells);
        }

        public void Translate(int dx, int dy)
        {
            Translate(dx, dy, 0);
        }

        public void Translate(int dx, int dy, int dz)
        {
            // ToList runs the lazy Select before Clear; without it the union would read the
            // already emptied set and the cells would be lost.
            var moved = _cells.Select(each => each.Translated(dx, dy, dz)).ToList();
            _cells.Clear();
            _cells.UnionWith(moved);
        }

        /// <summary>
        /// Turns every cell around the point (x, y) by the angle in radians (the centre of each cell is turned), the
        /// way an entity's model turns by Quaternion.Euler(0, degrees, 0), a cell's X and Y the world's x and z
        /// (CellExtensions.ToWorldPos): a quarter takes (1, 0) to (0, -1).
        /// </summary>
        public void RotateAround(double x, double y, double radians)
        {
            // Materialised before Clear for the same reason as in Translate.
            var turned = _cells.Select(each => RotateCell(each, x, y, radians)).ToList();
            _cells.Clear();
            _cells.UnionWith(turned);
        }

        public CellSet RotatedAround(double x, double y, double radians)
        {
            // Works on a clone, leaving this set unchanged.
            var result = Clone();
            result.RotateAround(x, y, radians);
            return result;
        }

        private static Cell RotateCell(Cell cell, double x, double y, double radians)
        {
            double rx, ry;
            // The cell's centre is turned, not its corner. A quarter turn around (0, 0) moves the
            // centre of cell (1, 0), (1.5, 0.5), to (0.5, -1.5), so the cell becomes (0, -2).
            RotatePoint(cell.X + 0.5, cell.Y + 0.5, x, y, radians, out rx, out ry);
            // The small nudge stops a turned value that floating error leaves just below a whole
            // number from flooring into the cell beneath.
            return Cell.GetCell((int)Math.Floor(rx + 1e-6), (int)Math.Floor(ry + 1e-6), cell.Z);
        }

        /// <summary>The point (px, py) turned around the point (x, y) by the angle in radians, as the cells turn.</summary>
        public static void RotatePoint(double px, double py, double x, double y, double radians, out double rx, out double ry)
        {
            // Rounding to 10 places makes quarter turns exact: cos(π/2) comes out at about 6e-17
            // and becomes 0, so turned centres stay on half-cell values.
            double cos = Math.Round(Math.Cos(radians), 10);
            double sin = Math.Round(Math.Sin(radians), 10);
            // The offsets from the pivot are turned and then added back: the point (1, 0) turned
            // around (0, 0) by π/2 gives (0, -1).
            rx = (px - x) * cos + (py - y) * sin + x;
            ry = -(px - x) * sin + (py - y) * cos + y;
        }

        /// <summary>The corner cell with the lowest X and Y of the bounds.</summary>
        public Cell GetTopLeftCell()
        {
            if (_cells.Count == 0)
            {
                // An empty set yields (0, 0).
                return Cell.GetCell(0, 0);
            }
            // X and Y are minimised separately, so the result may lie outside the set (the empty
            // corner of an L shape), and it is always at height 0.
            return Cell.GetCell(_cells.Min(each => each.X), _cells.Min(each => each.Y));
        }

        /// <summary>The cells outside the set that touch it, with the diagonal ones unless told otherwise.</summary>
        public IEnumerable<Cell> GetBorderingCells(bool includeDiagonals = true)
        {
            var result = new HashSet<Cell>();
            foreach (var cell in _cells)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        // Skips the cell itself and, when diagonals are excluded, the four corner
                        // neighbours, so a lone cell borders 8 cells, or 4.
                        if ((dx == 0 && dy == 0) || (!includeDiagonals && dx != 0 && dy != 0))
                        {
                            continue;
                        }
                        var neighbour = Cell.GetCell(cell.X + dx, cell.Y + dy, cell.Z);
                        // Neighbours are taken at the cell's own Z, and the HashSet keeps a cell
                        // once even when several members touch it.
                        if (!_cells.Contains(neighbour))
                        {
                            result.Add(neighbour);
                        }
                    }
                }
            }
            // Sorted by Cell.CompareTo, row by row, so the result order does not depend on hash
            // order.
            return result.OrderBy(each => each).ToList();
        }

        /// <summary>The cells of the set that touch a cell outside it (diagonals included).</summary>
        public IEnumerable<Cell> GetInnerRimCells()
        {
            // A member counts when any of its eight same-height neighbours is missing: in a 3 by 3
            // block the eight outer cells qualify and the centre does not.
            return _cells.Where(cell => Neighbours(cell).Any(each => !_cells.Contains(each))).OrderBy(each => each).ToList();
        }

        private static IEnumerable<Cell> Neighbours(Cell cell)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (dx != 0 || dy != 0)
                    {
                        yield return Cell.GetCell(cell.X + dx, cell.Y + dy, cell.Z);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the set into rectangles, each time taking the largest rectangle the remaining cells hold.
        /// </summary>
        public IEnumerable<Rectangle2D> GetLargestRectangles()
        {
            // Heights are dropped, so cells that differ only in Z count as one.
            var left = new HashSet<Cell>(_cells.Select(each => Cell.GetCell(each.X, each.Y)));
            var result = new List<Rectangle2D>();
            while (left.Count > 0)
            {
                Rectangle2D best = null;
                // Each remaining cell, in row order, is tried as a top-left corner.
                foreach (var start in left.OrderBy(each => each))
                {
                    int maxWidth = int.MaxValue;
                    // Grows the rectangle one row down at a time while the cell below the start is
                    // still free. maxWidth keeps the narrowest row so far, because every row must
                    // be at least as wide as the rectangle.
                    for (int height = 1; left.Contains(Cell.GetCell(start.X, start.Y + height - 1)); height++)
                    {
                        int width = 0;
                        while (width < maxWidth && left.Contains(Cell.GetCell(start.X + width, start.Y + height - 1)))
                        {
                            width++;
                        }
                        maxWidth = width;
                        // Only a strictly larger area replaces the best, so ties go to the first
                        // rectangle found. For (0, 0), (1, 0) and (0, 1), the 2 by 1 row wins over
                        // the 1 by 2 column, and the leftover (0, 1) becomes a second rectangle.
                        if (best == null || width * height > best.Area)
                        {
                            best = new Rectangle2D(start.X, start.Y, width, height);
                        }
                    }
                }
                // best is never null here, because the start cell itself is a 1 by 1 candidate;
                // each pass therefore removes at least one cell, and the loop ends.
                result.Add(best);
                // The removal treats X2 and Y2 as exclusive ends.
                for (int i = best.X; i < best.X2; i++)
                {
                    for (int j = best.Y; j < best.Y2; j++)
                    {
                        left.Remove(Cell.GetCell(i, j));
                    }
                }
            }
            return result;
        }

        /// <summary>The centre of mass of the cells on the ground plane (cell centres).</summary>
        public void CalcBarycenter(out float x, out float y)
        {
            x = 0f;
            y = 0f;
            // An empty set gives (0, 0).
            if (_cells.Count == 0)
            {
                return;
            }
            foreach (var cell in _cells)
            {
                // Cell centres are averaged: cells (0, 0) and (1, 0) give (1, 0.5).
                x += cell.X + 0.5f;
                y += cell.Y + 0.5f;
            }
            x /= _cells.Count;
            y /= _cells.Count;
        }

        /// <summary>Writes the cells as a count followed by rows of runs (y, x, length, z).</summary>
        public void SerializeCompact(BinaryWriter writer)
        {
            var runs = new List<int[]>();
            // Sorting by height, then row, then column puts horizontally adjacent cells next to
            // each other, so each one can extend the previous run.
            foreach (var cell in _cells.OrderBy(each => each.Z).ThenBy(each => each.Y).ThenBy(each => each.X))
            {
                var last = runs.Count > 0 ? runs[runs.Count - 1] : null;
                // A cell continues the last run when it is on the same row and height and directly
                // follows the run's end: (2, 5), (3, 5) and (4, 5) at height 0 become one run with
                // y 5, x 2, length 3, z 0.
                if (last != null && last[0] == cell.Y && last[3] == cell.Z && last[1] + last[2] == cell.X)
                {
                    last[2]++;
                }
                else
                {
                    runs.Add(new[] { cell.Y, cell.X, 1, cell.Z });
                }
            }
            // The count is of runs, not cells; each run then follows as four 32-bit integers in
            // the order y, x, length, z.
            writer.Write(runs.Count);
            foreach (var run in runs)
            {
                writer.Write(run[0]);
                writer.Write(run[1]);
                writer.Write(run[2]);
                writer.Write(run[3]);
            }
        }

        /// <summary>Replaces the cells by the ones written by SerializeCompact.</summary>
        public void DeserializeCompact(BinaryReader reader)
        {
            // Clearing first makes this a replacement rather than a merge.
            _cells.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int y = reader.ReadInt32();
                int x = reader.ReadInt32();
                int length = reader.ReadInt32();
                int z = reader.ReadInt32();
                // Each run comes back as a box that is length cells wide, one row high and one
                // deep.
                Add(x, y, length, 1, z, 1);
            }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            // Enumerates the HashSet itself, so the order is unspecified and changing the set
            // during a foreach throws.
            return _cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
