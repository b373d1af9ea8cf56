namespace GalsaNia.Core.Game
{
    /// <summary>
    /// One cell of a TileChunk with the kind of border it lies on. The type is a bit mask: the open sides
    /// 1 (x - 1, north-west), 2 (y + 1, north-east), 4 (x + 1, south-east), 8 (y - 1, south-west); two
    /// neighbouring open sides make an outer corner (3, 6, 12, 9). A cell with its four sides closed but one
    /// diagonal open is an inner corner: 16 (x - 1, y + 1), 32 (x + 1, y + 1), 64 (x + 1, y - 1),
    /// 128 (x - 1, y - 1). 0 is a cell inside the area.
    /// </summary>
    public class Tile
    {
        public const int NORTH_WEST = 1;
        public const int NORTH_EAST = 2;
        public const int SOUTH_EAST = 4;
        public const int SOUTH_WEST = 8;
        public const int INNER_SOUTH = 16;
        public const int INNER_WEST = 32;
        public const int INNER_NORTH = 64;
        public const int INNER_EAST = 128;

        public int x;
        public int y;
        public int type;

        public Tile(int x, int y, int type)
        {
            this.x = x;
            this.y = y;
            this.type = type;
        }

        /// <summary>A straight piece of border: exactly one open side.</summary>
        public bool isEdge()
        {
            return type == NORTH_WEST || type == NORTH_EAST || type == SOUTH_EAST || type == SOUTH_WEST;
        }

        /// <summary>An outer corner (two neighbouring open sides) or an inner corner.</summary>
        public bool isCorner()
        {
            switch (type)
            {
                case NORTH_WEST | NORTH_EAST:
                case NORTH_EAST | SOUTH_EAST:
                case SOUTH_EAST | SOUTH_WEST:
                case SOUTH_WEST | NORTH_WEST:
                case INNER_SOUTH:
                case INNER_WEST:
                case INNER_NORTH:
                case INNER_EAST:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The end of a strip one cell wide: three or four open sides.</summary>
        public bool isTip()
        {
            int open = 0;
            for (int side = NORTH_WEST; side <= SOUTH_WEST; side <<= 1)
            {
                if ((type & side) != 0)
                {
                    open++;
                }
            }
            return open >= 3;
        }

        public override string ToString()
        {
            return "Tile(" + x + ", " + y + ", " + type + ")";
        }
    }
}
