using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// Where an entity is: its position (X, Y, Z; Cell is the cell of the position), its shape (LocalCells, the cells
    /// relative to the position, unturned) and the cells it occupies in the park (OccupiedCells), its rotation in
    /// degrees and its scale.
    /// </summary>
    public interface ISpatialModule : IGameEntityModule
    {
        float X { get; }

        float Y { get; }

        float Z { get; }

        Cell Cell { get; }

        /// <summary>The occupied cell nearest to the middle of the occupied area.</summary>
        Cell CenterCell { get; }

        CellSet LocalCells { get; }

        CellSet OccupiedCells { get; }

        float Rotation { get; set; }

        float Scale { get; set; }

        void Init(float x, float y, CellSet localCells, float z);

        void Reset(float x, float y, CellSet localCells, float z = 0f);

        void MoveTo(Cell cell);

        void MoveTo(float x, float y, float z = 0f);

        void SilentMoveTo(float x, float y);

        void RotateAround(float x, float y, float degrees);

        void AddGlobalOccupiedCells(IEnumerable<Cell> cells);
    }
}
