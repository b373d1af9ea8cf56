using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>A module told by the entity's spatial module when the entity moves, turns or changes shape.</summary>
    public interface ISpatialStateListener
    {
        void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells);

        /// <summary>The entity turned by the given degrees.</summary>
        void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation);

        void OnDeformed(IEnumerable<Cell> oldOccupiedCells);
    }
}
