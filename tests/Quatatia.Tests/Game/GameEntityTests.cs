/*
 * Tests GameEntity's module lookups and listener callbacks, plus the spatial and tile helpers
 * built on CellSet. Modules are matched by their class, a base class or an interface, in the order
 * they were added, and any object, even a string, may be added as one. State changes and spatial
 * moves and turns reach modules that implement the listener interfaces. SpatialModule turns a
 * shape about a point, and TileChunk marks the cells of a shape with edge and corner flags.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Xunit;

namespace Quatatia.Tests.Game
{
    public class GameEntityTests
    {
        private interface IFeeding
        {
        }

        private class FeedingModule : IGameEntityModule, IFeeding
        {
            public GameEntity Owner { get; set; }
        }

        /// <summary>
        /// This derived class lets the tests show that a lookup by the base class also matches
        /// subclasses.
        /// </summary>
        private class BigFeedingModule : FeedingModule
        {
        }

        private class StateRecorder : IGameEntityStateListener
        {
            public readonly List<(GameEntityState, GameEntityState)> Changes = new List<(GameEntityState, GameEntityState)>();

            public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
            {
                Changes.Add((oldState, newState));
            }
        }

        private class SpatialRecorder : ISpatialStateListener
        {
            public readonly List<string> Events = new List<string>();

            public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
            {
                Events.Add("moved " + old.X + "," + old.Y + " -> " + @new.X + "," + @new.Y);
            }

            public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
            {
                Events.Add("rotated " + rotation);
            }

            public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
            {
                Events.Add("deformed");
            }
        }

        [Fact]
        public void ModulesAreFoundByClassBaseClassAndInterface()
        {
            var entity = new GameEntity();
            var big = new BigFeedingModule();
            var plain = new FeedingModule();
            entity.AddModule(big);
            entity.AddModule(plain);
            // A plain string is accepted as a module, although it has no Owner to set.
            entity.AddModule("not a module of the entity's own kind");

            Assert.Same(big, entity.GetModule<BigFeedingModule>());
            // Both modules are FeedingModules. The first one added, big, is returned.
            Assert.Same(big, entity.GetModule<FeedingModule>());
            // A lookup by interface returns every match, in the order added.
            Assert.Equal(new object[] { big, plain }, entity.GetModules<IFeeding>().Cast<object>());
            // The string counts as a module too, so HasModule<string> finds it.
            Assert.True(entity.HasModule<string>());
            Assert.False(entity.HasModule<StateRecorder>());
            Assert.Null(entity.GetModule<StateRecorder>());
            // Adding a module that implements IGameEntityModule sets its Owner to the entity.
            Assert.Same(entity, plain.Owner);
        }

        [Fact]
        public void StateChangesAreToldToTheListeningModules()
        {
            var entity = new GameEntity();
            var recorder = new StateRecorder();
            entity.AddModule(recorder);

            entity.CurrentState = GameEntityState.Placement;
            // Setting the state it already has reports no change, so only two pairs are recorded.
            entity.CurrentState = GameEntityState.Placement;
            entity.CurrentState = GameEntityState.Idle;

            // A new entity starts in Created, which is the first old state reported.
            Assert.Equal(new[] { (GameEntityState.Created, GameEntityState.Placement), (GameEntityState.Placement, GameEntityState.Idle) },
                recorder.Changes);
        }

        [Fact]
        public void SpatialModuleTurnsTheShapeAndTellsTheListeners()
        {
            var entity = new GameEntity();
            var recorder = new SpatialRecorder();
            entity.AddModule(recorder);
            entity.Spatial = new SpatialModule(entity);
            // Init at (10,20) with a 3 by 1 row, so the entity occupies x 10..12 at y 20.
            entity.Spatial.Init(10, 20, new CellSet(0, 0, 3, 1), 0);

            entity.Spatial.MoveTo(Cell.GetCell(12, 20));
            // The move is reported first and the turn after it.
            entity.Spatial.RotateAround(0, 0, 90f);

            // turned about the point (0, 0) as its model turns (Quaternion.Euler(0, 90, 0): x to -z): the row stands
            // as a column there, its top left the entity's cell
            Assert.Equal(new[] { "moved 10,20 -> 12,20", "rotated 90" }, recorder.Events);
            // Cells x 12..14 at y 20 map to x 20 with y -13, -14 and -15, that is y = -x - 1. The
            // 1 by 3 set from (20,-15) covers exactly these.
            Assert.Equal(new CellSet(20, -15, 1, 3).OrderBy(c => c), entity.Spatial.OccupiedCells.OrderBy(c => c));
            Assert.Equal(Cell.GetCell(20, -15), entity.Spatial.Cell);
            // moved back to its cell, as the turn mode does
            entity.Spatial.MoveTo(Cell.GetCell(12, 20));
            // After the move back, the column keeps its turned shape: 1 wide and 3 tall from
            // (12,20).
            Assert.Equal(new CellSet(12, 20, 1, 3).OrderBy(c => c), entity.Spatial.OccupiedCells.OrderBy(c => c));
            // The centre of the 1 by 3 column from (12,20) is its middle cell, (12,21).
            Assert.Equal(Cell.GetCell(12, 21), entity.Spatial.CenterCell);
        }

        [Fact]
        public void TileChunkMarksEdgesAndCornersOfTheBorder()
        {
            var cells = new CellSet(0, 0, 4, 2);
            // A 4 by 2 block at (0..3, 0..1) with a 2 by 2 block at (0..1, 2..3) beside its first
            // two columns form an L of 12 cells.
            cells.Add(0, 2, 2, 2);
            var chunk = TileChunk.buildFromSet(cells);

            Assert.Equal(Tile.NORTH_WEST | Tile.NORTH_EAST, chunk.getTile(0, 3).type);
            Assert.Equal(Tile.SOUTH_EAST, chunk.getTile(1, 2).type);
            // (1,1) sits at the L's inside bend: its side neighbours (2,1) and (1,2) are in the
            // shape but its diagonal (2,2) is not, so it counts as a corner.
            Assert.Equal(Tile.INNER_WEST, chunk.getTile(1, 1).type);
            Assert.True(chunk.getTile(1, 1).isCorner());
            // (2,1) has its neighbour (2,2) outside the shape, which makes it an edge.
            Assert.True(chunk.getTile(2, 1).isEdge());
            // (2,2) is outside the shape, so the chunk has no tile there.
            Assert.Null(chunk.getTile(2, 2));
        }
    }
}
