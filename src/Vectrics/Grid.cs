using System;
using System.Collections.Generic;

namespace Vectrics
{
    /// <summary>
    /// A regular grid of square cells of the given spacing covering a region, row by row from the
    /// region's TopLeft. Positions outside the grid sample the nearest border cell.
    /// </summary>
    public class Grid<T>
    {
        private readonly Rectangle2D _region;
        private readonly float _spacing;
        private readonly int _columns;
        private readonly int _rows;
        private readonly List<T> _data;

        public Grid(Rectangle2D region, float spacing)
        {
            if (spacing <= 0f)
                throw new ArgumentOutOfRangeException("spacing", "The spacing of a grid must be positive.");
            _region = region;
            _spacing = spacing;
            _columns = Math.Max(1, (int)Math.Ceiling(region.Width / spacing - 1e-4f));
            _rows = Math.Max(1, (int)Math.Ceiling(region.Height / spacing - 1e-4f));
            _data = new List<T>(_columns * _rows);
            for (int i = 0; i < _columns * _rows; i++)
                _data.Add(default(T));
        }

        public Rectangle2D Region { get { return _region; } }
        public float Spacing { get { return _spacing; } }
        public int Columns { get { return _columns; } }
        public int Rows { get { return _rows; } }
        public int CellCount { get { return _data.Count; } }

        /// <summary>
        /// Half the spacing: the radius of the circle inscribed in a cell.
        /// </summary>
        public float CellRadius { get { return 0.5f * _spacing; } }

        /// <summary>
        /// The distance in <see cref="RawData"/> from a cell to the one below it.
        /// </summary>
        public int Stride { get { return _columns; } }

        /// <summary>
        /// The cells' values, row by row.
        /// </summary>
        public List<T> RawData { get { return _data; } }

        public Vector2D CellCenter(int column, int row)
        {
            return new Vector2D(_region.Left + (column + 0.5f) * _spacing, _region.Top + (row + 0.5f) * _spacing);
        }

        public IEnumerable<Vector2D> CellsCenters
        {
            get
            {
                for (int row = 0; row < _rows; row++)
                {
                    for (int column = 0; column < _columns; column++)
                        yield return CellCenter(column, row);
                }
            }
        }

        public IEnumerable<Vector2D> CellsCentersInRegion(Rectangle2D region)
        {
            int c0, r0, c1, r1;
            CellRange(region, out c0, out r0, out c1, out r1);
            for (int row = r0; row <= r1; row++)
            {
                for (int column = c0; column <= c1; column++)
                    yield return CellCenter(column, row);
            }
        }

        protected int ColumnOf(float x)
        {
            return Clamp((int)Math.Floor((x - _region.Left) / _spacing), _columns);
        }

        protected int RowOf(float y)
        {
            return Clamp((int)Math.Floor((y - _region.Top) / _spacing), _rows);
        }

        private static int Clamp(int index, int count)
        {
            return index < 0 ? 0 : (index >= count ? count - 1 : index);
        }

        /// <summary>
        /// Whether the position lies on a cell (the cells may reach a little past the region's
        /// right and bottom sides when its size is no multiple of the spacing).
        /// </summary>
        public bool IsInside(Vector2D pos)
        {
            return pos.X >= _region.Left && pos.X <= _region.Left + _columns * _spacing
                && pos.Y >= _region.Top && pos.Y <= _region.Top + _rows * _spacing;
        }

        /// <summary>
        /// The index in <see cref="RawData"/> of the cell holding the position, or of the nearest
        /// border cell for a position outside the region.
        /// </summary>
        public int CellIndexClamped(Vector2D pos)
        {
            return RowOf(pos.Y) * _columns + ColumnOf(pos.X);
        }

        /// <summary>
        /// The cells whose centers lie in the region: the index of the first one and how many
        /// columns (Right) and rows (Down) follow it. Grids of the same spacing aligned on the same
        /// lattice give the same extents for the same region.
        /// </summary>
        public GridIndexRegion RegionIndicesClamped(Rectangle2D region)
        {
            int c0 = Clamp((int)Math.Ceiling((region.Left - _region.Left) / _spacing - 0.5f - 1e-4f), _columns);
            int r0 = Clamp((int)Math.Ceiling((region.Top - _region.Top) / _spacing - 0.5f - 1e-4f), _rows);
            int c1 = Clamp((int)Math.Floor((region.Right - _region.Left) / _spacing - 0.5f + 1e-4f), _columns);
            int r1 = Clamp((int)Math.Floor((region.Bottom - _region.Top) / _spacing - 0.5f + 1e-4f), _rows);
            return new GridIndexRegion(r0 * _columns + c0, c1 - c0, r1 - r0);
        }

        public void Clear(T value)
        {
            for (int i = 0; i < _data.Count; i++)
                _data[i] = value;
        }

        /// <summary>
        /// Sets the value of the cell holding the position; positions outside the region are ignored.
        /// </summary>
        public void Chart(Vector2D pos, T value)
        {
            if (IsInside(pos))
                _data[CellIndexClamped(pos)] = value;
        }

        public T Sample(Vector2D pos)
        {
            return _data[CellIndexClamped(pos)];
        }

        public T SampleOrDefault(Vector2D pos)
        {
            return IsInside(pos) ? _data[CellIndexClamped(pos)] : default(T);
        }

        private void CellRange(Rectangle2D region, out int c0, out int r0, out int c1, out int r1)
        {
            c0 = ColumnOf(region.Left);
            r0 = RowOf(region.Top);
            c1 = ColumnOf(region.Right);
            r1 = RowOf(region.Bottom);
        }

        /// <summary>
        /// The cells covering the region (clamped to the grid), row by row.
        /// </summary>
        public IList<T> SampleRegion(Rectangle2D region)
        {
            int c0, r0, c1, r1;
            CellRange(region, out c0, out r0, out c1, out r1);
            var result = new List<T>((c1 - c0 + 1) * (r1 - r0 + 1));
            for (int row = r0; row <= r1; row++)
            {
                for (int column = c0; column <= c1; column++)
                    result.Add(_data[row * _columns + column]);
            }
            return result;
        }

        /// <summary>
        /// The cells on the border of the region (clamped to the grid), each once.
        /// </summary>
        public IEnumerable<T> SamplePerimeter(Rectangle2D region)
        {
            int c0, r0, c1, r1;
            CellRange(region, out c0, out r0, out c1, out r1);
            for (int column = c0; column <= c1; column++)
            {
                yield return _data[r0 * _columns + column];
                if (r1 != r0)
                    yield return _data[r1 * _columns + column];
            }
            for (int row = r0 + 1; row < r1; row++)
            {
                yield return _data[row * _columns + c0];
                if (c1 != c0)
                    yield return _data[row * _columns + c1];
            }
        }

        /// <summary>
        /// The four cells around the position for bilinear sampling and the weights along X and Y.
        /// </summary>
        protected void LerpCells(Vector2D pos, out int i00, out int i10, out int i01, out int i11, out float tx, out float ty)
        {
            float fx = (pos.X - _region.Left) / _spacing - 0.5f;
            float fy = (pos.Y - _region.Top) / _spacing - 0.5f;
            int cx = (int)Math.Floor(fx);
            int cy = (int)Math.Floor(fy);
            tx = CgMath.Saturate(fx - cx);
            ty = CgMath.Saturate(fy - cy);
            int x0 = Clamp(cx, _columns);
            int x1 = Clamp(cx + 1, _columns);
            int y0 = Clamp(cy, _rows);
            int y1 = Clamp(cy + 1, _rows);
            i00 = y0 * _columns + x0;
            i10 = y0 * _columns + x1;
            i01 = y1 * _columns + x0;
            i11 = y1 * _columns + x1;
        }
    }

    /// <summary>
    /// A block of cells of a grid: the index of its first (top left) cell and how many columns
    /// (Right) and rows (Down) follow it.
    /// </summary>
    public struct GridIndexRegion
    {
        public int Start;
        public int Right;
        public int Down;

        public GridIndexRegion(int start, int right, int down)
        {
            Start = start;
            Right = right;
            Down = down;
        }
    }
}
