using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>The border of an area entity (an enclosure): the tiles of its fence and the cells inside the fence.</summary>
    public class BorderModule : IGameEntityModule
    {
        public GameEntity Owner { get; set; }

        /// <summary>The occupied cells without the ones on the border.</summary>
        public CellSet InnerCells
        {
            get
            {
                if (Owner == null || Owner.Spatial == null)
                {
                    return new CellSet();
                }
                var cells = Owner.Spatial.OccupiedCells.Clone();
                cells.Remove(Owner.Spatial.OccupiedCells.GetInnerRimCells().ToList());
                return cells;
            }
        }

        /// <summary>A new chunk of the tiles of the occupied cells (callers take tiles out of it).</summary>
        public TileChunk GetChunk()
        {
            if (Owner == null || Owner.Spatial == null)
            {
                return null;
            }
            return TileChunk.buildFromSet(Owner.Spatial.OccupiedCells);
        }
    }
}
