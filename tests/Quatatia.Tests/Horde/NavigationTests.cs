/*
 * Builds a flat 20 by 20 world with a barricade along x = 10 from y 0 to 15. A path tracker then
 * asks for a path from (5,5) to (15,5). The test checks that the path ends on the target, starts
 * near the source, goes past the wall's open end above y 15, and has no segment crossing the wall.
 */
using System.Linq;
using Horde;
using Horde.Game;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using Vectrics;
using Xunit;

namespace Quatatia.Tests.Horde
{
    public class NavigationTests
    {
        [Fact]
        public void APathLeadsAroundAnImpassableBarricade()
        {
            // The nav grid and trackers run synchronously, so one AdvanceOnce has the path ready
            // before the asserts.
            var world = new World(new World.SimulationSettings { AsyncDynamicNavGrid = false, AsyncTrackers = false });
            world.HeightGrid = new ScalarGrid(new Rectangle2D(0, 0, 20, 20), 1f);
            var wallLine = new LineSegment2D(new Vector2D(10, 0), new Vector2D(10, 15));
            world.AddBarricade(new Barricade(BarricadeDescriptions.Hardcore, wallLine));
            var tracker = new PathTracker(new StaticPosition(new Vector2D(5, 5)), new PositionTrackTarget(new Vector2D(15, 5)));
            world.AddTracker("path", tracker);

            world.AdvanceOnce();

            var nodes = tracker.Path.Nodes;
            Assert.True(nodes.Count > 2);
            Assert.Equal(new Vector2D(15, 5), nodes.Last());
            Assert.True(nodes.First().Distance(new Vector2D(5, 5)) < 1f);
            // The wall starts at the grid's lower edge, so the only way round it is above y 15.
            Assert.Contains(nodes, n => n.Y > 15f);
            // Each consecutive pair of nodes forms a straight segment, and none of them may
            // intersect the wall line.
            for (int i = 0; i + 1 < nodes.Count; i++)
                Assert.False(new LineSegment2D(nodes[i], nodes[i + 1]).Intersects(wallLine), "segment " + i + " crosses the wall");
            world.Destroy();
        }
    }
}
