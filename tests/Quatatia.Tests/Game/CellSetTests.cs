/*
 * Tests CellSet's geometry and storage, and the border module built on an entity's occupied cells.
 * It checks bordering cells with and without diagonals, the inner rim, the largest rectangles, the
 * bounds and the top-left cell of a small L shape. It round-trips a set with a detached cell
 * through the compact binary form. It also checks that an enclosure's inner cells and border tiles
 * follow when the enclosure grows.
 */
using System.IO;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Xunit;

namespace Quatatia.Tests.Game
{
    public class CellSetTests
    {
        [Fact]
        public void BorderRimAndRectanglesOfAnLShape()
        {
            // The 3 by 1 row (0..2, 0) plus the 1 by 2 column (0, 1..2) make an L of 5 cells.
            var cells = new CellSet(0, 0, 3, 1);
            cells.Add(0, 1, 1, 2);

            // Side neighbours only: (-1,0), (0,-1), (1,-1), (2,-1), (3,0), (1,1), (2,1), (-1,1),
            // (-1,2), (1,2) and (0,3) make 11.
            Assert.Equal(11, cells.GetBorderingCells(false).Count());
            // The default includes diagonals, which adds (-1,-1), (3,-1), (3,1), (-1,3) and (1,3)
            // for 16.
            Assert.Equal(16, cells.GetBorderingCells().Count());
            // Every cell of so thin a shape touches the outside, so all 5 cells are rim cells.
            Assert.Equal(5, cells.GetInnerRimCells().Count());
            var rectangles = cells.GetLargestRectangles().ToList();
            // The rectangles are the 3-cell row and then the 2 cells of the column left above it.
            Assert.Equal(new[] { 3, 2 }, rectangles.Select(r => r.Area));
            Assert.Equal(new Rectangle2D(0, 0, 3, 3, 0, 1), cells.Bounds);
            Assert.Equal(Cell.GetCell(0, 0), cells.GetTopLeftCell());
        }

        [Fact]
        public void CompactFormKeepsTheCells()
        {
            var cells = new CellSet(2, 3, 4, 2);
            cells.Add(Cell.GetCell(9, 9));
            var stream = new MemoryStream();
            cells.SerializeCompact(new BinaryWriter(stream));
            stream.Position = 0;

            // The target set is built with zero width and height, and deserializing fills it.
            var read = new CellSet(0, 0, 0, 0, 0, 1);
            read.DeserializeCompact(new BinaryReader(stream));

            // Both sides are sorted because the order of the cells is not what is checked.
            Assert.Equal(cells.OrderBy(c => c), read.OrderBy(c => c));
        }

        [Fact]
        public void EnclosureInnerCellsAndGrowth()
        {
            var enclosure = new GameEntity();
            enclosure.Spatial = new SpatialModule(enclosure);
            enclosure.Spatial.Init(10, 10, new CellSet(0, 0, 4, 4), 0);
            var border = new BorderModule();
            enclosure.AddModule(border);

            // The 4 by 4 shape at (10,10) covers 10..13, and its inner cells are that area minus
            // the outer ring: 11..12.
            Assert.Equal(new CellSet(11, 11, 2, 2).OrderBy(c => c), border.InnerCells.OrderBy(c => c));

            // The added cells are in world coordinates. They widen the shape to x 10..15.
            enclosure.Spatial.AddGlobalOccupiedCells(new CellSet(14, 10, 2, 4));

            Assert.Equal(new CellSet(10, 10, 6, 4).OrderBy(c => c), enclosure.Spatial.OccupiedCells.OrderBy(c => c));
            // Local cells are relative to the entity's cell (10,10), so the grown shape is 0..5 by
            // 0..3 locally.
            Assert.Equal(new CellSet(0, 0, 6, 4).OrderBy(c => c), enclosure.Spatial.LocalCells.OrderBy(c => c));
            // Tiles of type 0 carry no edge or corner flag. The 8 here match the 4 by 2 interior
            // of the grown 6 by 4 shape.
            Assert.Equal(8, border.GetChunk().tiles.Count(t => t.type == 0));
        }
    }
}
