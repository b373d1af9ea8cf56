/*
 * Builds a chunk by classifying each cell of a set against its four neighbours and, if needed, its
 * diagonals. It keeps the tiles both in a list and in a cell-keyed dictionary. addTile and
 * removeTile change both together, so lookups and iteration stay in step.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// The cells of an area as tiles that know which part of the area's border they are (see Tile);
    /// fences and barricades are built by walking and removing its tiles.
    /// </summary>
    public class TileChunk
    {
        public List<Tile> tiles;

        private readonly Dictionary<Cell, Tile> _byCell;

        public TileChunk()
        {
            tiles = new List<Tile>();
            _byCell = new Dictionary<Cell, Tile>();
        }

        public static TileChunk buildFromSet(IEnumerable<Cell> cells)
        {
            if (cells == null)
            {
                return null;
            }
            // Cells are re-fetched through Cell.GetCell, the same call TypeOf uses for its
            // neighbour lookups.
            var set = new HashSet<Cell>(cells.Select(each => Cell.GetCell(each.X, each.Y)));
            var chunk = new TileChunk();
            foreach (var cell in set.OrderBy(each => each))
            {
                chunk.addTile(new Tile(cell.X, cell.Y, TypeOf(set, cell.X, cell.Y)));
            }
            return chunk;
        }

        private static int TypeOf(HashSet<Cell> set, int x, int y)
        {
            int type = 0;
            if (!set.Contains(Cell.GetCell(x - 1, y)))
            {
                type |= Tile.NORTH_WEST;
            }
            if (!set.Contains(Cell.GetCell(x, y + 1)))
            {
                type |= Tile.NORTH_EAST;
            }
            if (!set.Contains(Cell.GetCell(x + 1, y)))
            {
                type |= Tile.SOUTH_EAST;
            }
            if (!set.Contains(Cell.GetCell(x, y - 1)))
            {
                type |= Tile.SOUTH_WEST;
            }
            // Open sides take precedence: with the cell at x - 1 missing, the type is 1 whatever
            // the diagonals are. Diagonals are only checked for a cell whose four neighbours are
            // all present.
            if (type != 0)
            {
                return type;
            }
            // Only the first missing diagonal in this order is reported, so an inner cell with two
            // open diagonals still gets one inner-corner value.
            if (!set.Contains(Cell.GetCell(x - 1, y + 1)))
            {
                return Tile.INNER_SOUTH;
            }
            if (!set.Contains(Cell.GetCell(x + 1, y + 1)))
            {
                return Tile.INNER_WEST;
            }
            if (!set.Contains(Cell.GetCell(x + 1, y - 1)))
            {
                return Tile.INNER_NORTH;
            }
            if (!set.Contains(Cell.GetCell(x - 1, y - 1)))
            {
                return Tile.INNER_EAST;
            }
            return 0;
        }

        public void addTile(Tile tile)
        {
            var cell = Cell.GetCell(tile.x, tile.y);
            Tile old;
            // A tile for a cell that is already held replaces the old one in both collections,
            // keeping one tile per cell.
            if (_byCell.TryGetValue(cell, out old))
            {
                tiles.Remove(old);
            }
            _byCell[cell] = tile;
            tiles.Add(tile);
        }

        public Tile getTile(int x, int y)
        {
            Tile tile;
            return _byCell.TryGetValue(Cell.GetCell(x, y), out tile) ? tile : null;
        }

        public void removeTile(int x, int y)
        {
            var cell = Cell.GetCell(x, y);
            Tile tile;
            if (_byCell.TryGetValue(cell, out tile))
            {
                _byCell.Remove(cell);
                tiles.Remove(tile);
            }
        }

        /// <summary>Removes every tile of the given type (0: the cells inside the area).</summary>
        public void removeAll(int type)
        {
            // The matches are copied with ToList first, because removeTile changes the list being
            // filtered.
            foreach (var tile in tiles.Where(each => each.type == type).ToList())
            {
                removeTile(tile.x, tile.y);
            }
        }
    }
}
