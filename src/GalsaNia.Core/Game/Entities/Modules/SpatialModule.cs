using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// The spatial module of a placed entity. OccupiedCells is LocalCells turned by Rotation (keeping the
    /// shape's top left corner where it was) and moved to Cell. Every change is told to the entity's
    /// ISpatialStateListener modules.
    /// </summary>
    public class SpatialModule : ISpatialModule
    {
        private GameEntity _owner;
        private float _x;
        private float _y;
        private float _z;
        private float _rotation;
        private CellSet _localCells;
        private CellSet _occupiedCells;

        public SpatialModule(GameEntity owner)
        {
            _owner = owner;
            _localCells = new CellSet(0, 0, 1, 1);
            Scale = 1f;
            UpdateOccupiedCells();
        }

        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        public float Z
        {
            get { return _z; }
        }

        public Cell Cell
        {
            get { return Cell.GetCell(_x, _y, _z); }
        }

        public Cell CenterCell
        {
            get
            {
                if (_occupiedCells.Count == 0)
                {
                    return Cell;
                }
                float x, y;
                _occupiedCells.CalcBarycenter(out x, out y);
                var center = Cell.GetCell(x, y, _z);
                if (_occupiedCells.Contains(center))
                {
                    return center;
                }
                return _occupiedCells.OrderBy(each => (each.X + 0.5f - x) * (each.X + 0.5f - x) + (each.Y + 0.5f - y) * (each.Y + 0.5f - y))
                    .ThenBy(each => each).First();
            }
        }

        public CellSet LocalCells
        {
            get { return _localCells; }
        }

        public CellSet OccupiedCells
        {
            get { return _occupiedCells; }
        }

        public float Rotation
        {
            get { return _rotation; }
            set
            {
                float delta = value - _rotation;
                float rotation = value % 360f;
                if (rotation < 0f)
                {
                    rotation += 360f;
                }
                if (rotation == _rotation)
                {
                    return;
                }
                var oldOccupiedCells = _occupiedCells;
                _rotation = rotation;
                UpdateOccupiedCells();
                foreach (var listener in Listeners())
                {
                    listener.OnSpatialRotated(oldOccupiedCells, delta);
                }
            }
        }

        public float Scale { get; set; }

        /// <summary>Sets position and shape without telling anyone (the entity is being built).</summary>
        public void Init(float x, float y, CellSet localCells, float z)
        {
            _x = x;
            _y = y;
            _z = z;
            _localCells = localCells ?? new CellSet();
            UpdateOccupiedCells();
        }

        /// <summary>Sets a new position and shape, told to the listeners as a change of shape.</summary>
        public void Reset(float x, float y, CellSet localCells, float z = 0f)
        {
            var oldOccupiedCells = _occupiedCells;
            Init(x, y, localCells, z);
            foreach (var listener in Listeners())
            {
                listener.OnDeformed(oldOccupiedCells);
            }
        }

        public void MoveTo(Cell cell)
        {
            MoveTo(cell.X, cell.Y, cell.Z);
        }

        public void MoveTo(float x, float y, float z = 0f)
        {
            var oldCell = Cell;
            var oldOccupiedCells = _occupiedCells;
            _x = x;
            _y = y;
            _z = z;
            UpdateOccupiedCells();
            var newCell = Cell;
            if (newCell == oldCell)
            {
                return;
            }
            foreach (var listener in Listeners())
            {
                listener.OnSpatialMoved(oldCell, newCell, oldOccupiedCells);
            }
        }

        /// <summary>Moves by the given number of cells.</summary>
        public void Move(int dx, int dy)
        {
            MoveTo(_x + dx, _y + dy, _z);
        }

        /// <summary>Moves without telling the listeners.</summary>
        public void SilentMoveTo(float x, float y)
        {
            _x = x;
            _y = y;
            UpdateOccupiedCells();
        }

        /// <summary>
        /// Turns the entity by the given degrees about the point (x, y): its occupied cells turn about it, and its cell
        /// is the turned cells' top left corner (a caller moves it back where it wants it, and what moves with it).
        /// </summary>
        public void RotateAround(float x, float y, float degrees)
        {
            var topLeft = _occupiedCells.RotatedAround(x, y, degrees * Math.PI / 180.0).GetTopLeftCell();
            _x = topLeft.X;
            _y = topLeft.Y;
            Rotation = _rotation + degrees;
        }

        /// <summary>Adds park cells to the entity's shape, told to the listeners as a change of shape.</summary>
        public void AddGlobalOccupiedCells(IEnumerable<Cell> cells)
        {
            var oldOccupiedCells = _occupiedCells;
            var localCells = _localCells.Clone();
            var anchor = Cell;
            double radians = -_rotation * Math.PI / 180.0;
            Cell topLeft = _rotation != 0f ? _localCells.RotatedAround(0, 0, -radians).GetTopLeftCell() : Cell.GetCell(0, 0);
            foreach (var cell in cells.ToList())
            {
                var local = new CellSet();
                local.Add(Cell.GetCell(cell.X - anchor.X + topLeft.X, cell.Y - anchor.Y + topLeft.Y, cell.Z - anchor.Z));
                if (_rotation != 0f)
                {
                    local.RotateAround(0, 0, radians);
                }
                localCells.Add(local);
            }
            _localCells = localCells;
            // a turned shape's top left stands on the anchor: the anchor goes where the grown shape's top left is
            Cell grownTopLeft = _rotation != 0f ? _localCells.RotatedAround(0, 0, -radians).GetTopLeftCell() : topLeft;
            _x += grownTopLeft.X - topLeft.X;
            _y += grownTopLeft.Y - topLeft.Y;
            UpdateOccupiedCells();
            foreach (var listener in Listeners())
            {
                listener.OnDeformed(oldOccupiedCells);
            }
        }

        private IEnumerable<ISpatialStateListener> Listeners()
        {
            return _owner == null ? Enumerable.Empty<ISpatialStateListener>() : _owner.GetModules<ISpatialStateListener>();
        }

        private void UpdateOccupiedCells()
        {
            var cells = _localCells.Clone();
            if (_rotation != 0f)
            {
                cells.RotateAround(0, 0, _rotation * Math.PI / 180.0);
                var topLeft = cells.GetTopLeftCell();
                cells.Translate(-topLeft.X, -topLeft.Y);
            }
            var anchor = Cell;
            cells.Translate(anchor.X, anchor.Y, anchor.Z);
            _occupiedCells = cells;
        }
    }
}
