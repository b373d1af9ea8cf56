/*
 * Checks the 2D geometry types against hand-worked cases: where segments meet and how far apart
 * they are, a dynamic AABB tree whose queries must agree with a brute-force overlap scan after
 * inserts, moves and removals, and a scalar grid's nearest, blended and step-aware sampling. Each
 * test builds its own objects, so the tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics;
using Vectrics.Data;
using Xunit;

namespace Quatatia.Tests.Vectrics
{
    public class GeometryTests
    {
        /// <summary>
        /// Shorthand that turns four coordinates into a segment from (x0, y0) to (x1, y1).
        /// </summary>
        private static LineSegment2D Segment(float x0, float y0, float x1, float y1)
        {
            return new LineSegment2D(new Vector2D(x0, y0), new Vector2D(x1, y1));
        }

        [Fact]
        public void CrossingSegmentsIntersectAtTheirCommonPoint()
        {
            Vector2D point;
            // The diagonals of the square from (0,0) to (4,4) cross at its centre, so the out
            // point must be (2, 2); the last argument of Assert.Equal is the number of decimal
            // places compared, which absorbs float rounding.
            Assert.True(Segment(0, 0, 4, 4).Intersects(Segment(0, 4, 4, 0), out point));
            Assert.Equal(2f, point.X, 4);
            Assert.Equal(2f, point.Y, 4);
        }

        [Fact]
        public void SegmentsWhoseLinesCrossElsewhereOrRunParallelDoNotIntersect()
        {
            // The line through (0,0) and (1,1) would meet the other diagonal at (2,2), which lies
            // past this short segment's end, so there is no intersection.
            Assert.False(Segment(0, 0, 1, 1).Intersects(Segment(0, 4, 4, 0)));
            // Two horizontal segments one unit apart are parallel and never meet.
            Assert.False(Segment(0, 0, 4, 0).Intersects(Segment(0, 1, 4, 1)));
            // Collinear segments that share the stretch from x=3 to x=4 are expected to count as
            // intersecting, so being parallel alone does not rule out an intersection.
            Assert.True(Segment(0, 0, 4, 0).Intersects(Segment(3, 0, 6, 0)));
        }

        [Fact]
        public void DistanceToASegmentIsMeasuredToItsNearestPoint()
        {
            var segment = Segment(0, 0, 4, 0);
            // (2,2) projects inside the segment at (2,0), so the distance is the perpendicular 2.
            Assert.Equal(2f, segment.Distance(new Vector2D(2, 2)), 4);
            // (7,4) projects past the end (4,0), so the distance is to that endpoint: the square
            // root of 3² + 4², which is 5.
            Assert.Equal(5f, segment.Distance(new Vector2D(7, 4)), 4);
            // SnapDelta is expected to give the vector that moves the point onto its nearest
            // segment point: (-1,1) falls back to the start (0,0), which gives (1,-1).
            Vector2D delta = segment.SnapDelta(new Vector2D(-1, 1));
            Assert.Equal(new Vector2D(1, -1), delta);
            // The horizontal segment at y=2 ends at x=4 and the vertical one stands at x=5, so the
            // gap is 1; segments that cross have distance 0.
            Assert.Equal(1f, Segment(0, 2, 4, 2).Distance(Segment(5, 0, 5, 4)), 4);
            Assert.Equal(0f, Segment(0, 0, 4, 4).Distance(Segment(0, 4, 4, 0)), 4);
        }

        [Fact]
        public void AabbTreeQueriesFindExactlyTheOverlappingItemsAfterMovesAndRemovals()
        {
            // The tree is checked against dictionaries kept by hand: boxes holds each live item's
            // current rectangle, and proxies holds the handle Insert returned, which Move and
            // Remove need later.
            var tree = new DynamicAABBTree<int>();
            var boxes = new Dictionary<int, Rectangle2D>();
            var proxies = new Dictionary<int, int>();
            // A fixed seed produces the same boxes on every run, so a failure can be reproduced.
            var random = new Random(7);
            for (int i = 0; i < 200; i++)
            {
                var box = new Rectangle2D(random.Next(0, 100), random.Next(0, 100), random.Next(1, 6), random.Next(1, 6));
                boxes[i] = box;
                // Even items get mask 1 and odd items get mask 3 (bits 1 and 2); the masked query
                // below depends on this split.
                proxies[i] = tree.Insert(i, box, i % 2 == 0 ? 1 : 3);
            }
            // Every third item moves to a new 2×2 box, and the reference dictionary is updated
            // with it so both sides stay in step.
            for (int i = 0; i < 200; i += 3)
            {
                var box = new Rectangle2D(random.Next(0, 100), random.Next(0, 100), 2, 2);
                boxes[i] = box;
                tree.Move(proxies[i], box);
            }
            // Items 1, 6, 11, … are removed from both sides; some of them, such as 6, were moved
            // first, so removal after a move is covered too.
            for (int i = 1; i < 200; i += 5)
            {
                tree.Remove(proxies[i]);
                boxes.Remove(i);
            }
            tree.Validate();

            var area = new Rectangle2D(20, 30, 25, 15);
            // The expected keys come from testing every remaining box by brute force; both sides
            // are sorted because the tree returns items in its own order.
            var expected = boxes.Where(b => b.Value.Overlaps(area)).Select(b => b.Key).OrderBy(k => k);
            var found = tree.Query(aabb => aabb.Overlaps(area)).OrderBy(k => k);
            Assert.Equal(expected, found);

            // Masks select items having all the mask's bits.
            var odd = tree.Query(aabb => aabb.Overlaps(area), 2).OrderBy(k => k);
            // Mask 2 is contained only in mask 3, so only the odd keys remain.
            Assert.Equal(expected.Where(k => k % 2 == 1), odd);
            // A mask of 0 requires no bits, so every live item is returned.
            Assert.Equal(boxes.Count, tree.Query(0).Count());
        }

        [Fact]
        public void AabbTreeEnumeratesEachOverlappingPairOnce()
        {
            var tree = new DynamicAABBTree<string>();
            // a, b and c share mask 2; wall has mask 1.
            tree.Insert("a", new Rectangle2D(0, 0, 2, 2), 2);
            tree.Insert("b", new Rectangle2D(1, 1, 2, 2), 2);
            tree.Insert("c", new Rectangle2D(10, 10, 1, 1), 2);
            tree.Insert("wall", new Rectangle2D(2.5f, 0, 1, 5), 1);

            // a and b overlap on the square from (1,1) to (2,2), while c lies far away, so with
            // both masks 2 only a+b appears, and only once; the names are sorted because the order
            // within a pair is not fixed.
            var bodyPairs = tree.EnumerateOverlappingLeafs(2, 2).Select(p => string.Join("+", new[] { p.A, p.B }.OrderBy(s => s))).ToList();
            Assert.Equal(new[] { "a+b" }, bodyPairs);

            // With masks 2 and 1, only b (x from 1 to 3) reaches the wall (x from 2.5 to 3.5); A
            // is the mask-2 item and B is the wall, so the pair is not sorted.
            var wallPairs = tree.EnumerateOverlappingLeafs(2, 1).Select(p => p.A + "+" + p.B).ToList();
            Assert.Equal(new[] { "b+wall" }, wallPairs);
        }

        [Fact]
        public void ScalarGridSamplesNearestCellsAndBlendsBetweenCenters()
        {
            // A 4×4 region with spacing 1 gives 4×4 cells, each charted with the floor of its
            // centre's X, so the columns hold 0, 1, 2 and 3.
            var grid = new ScalarGrid(new Rectangle2D(0, 0, 4, 4), 1f);
            foreach (var center in grid.CellsCenters)
                grid.Chart(center, (float)Math.Floor(center.X));

            Assert.Equal(16, grid.CellCount);
            // (1.2, 3.7) lies in column 1, so nearest sampling gives 1.
            Assert.Equal(1f, grid.Sample(new Vector2D(1.2f, 3.7f)));
            // A point outside the region is expected to read the nearest edge cell: x=9 lands in
            // the last column, which holds 3.
            Assert.Equal(3f, grid.Sample(new Vector2D(9f, -2f)));
            // x=1 lies halfway between the centres 0.5 (value 0) and 1.5 (value 1), so the blend
            // is 0.5.
            Assert.Equal(0.5f, grid.SampleLerp(new Vector2D(1f, 2f)), 4);
            // x=1.75 lies a quarter of the way from centre 1.5 toward 2.5: 1 + 0.25 × (2 − 1) =
            // 1.25, so the SamplingMethod overload must match SampleLerp.
            Assert.Equal(1.25f, grid.Sample(new Vector2D(1.75f, 0.5f), ScalarGrid.SamplingMethod.Lerp), 4);
            // The region from 0.5 to 2.5 on both axes touches three columns and three rows, which
            // makes 9 cells.
            Assert.Equal(9, grid.SampleRegion(new Rectangle2D(0.5f, 0.5f, 2f, 2f)).Count);

            // A region that is no multiple of the spacing gets a last, partly outside cell.
            var partial = new ScalarGrid(new Rectangle2D(0, 0, 2.5f, 1), 1f);
            // 2.5 divided by spacing 1 rounds up to 3 columns.
            Assert.Equal(3, partial.Columns);
            // (2.5, 0.5) sits at the left edge of the third cell, which spans x from 2 to 3.
            partial.Chart(new Vector2D(2.5f, 0.5f), 7f);
            // 2.2 falls in the same third cell.
            Assert.Equal(7f, partial.Sample(new Vector2D(2.2f, 0.5f)));
            // x=3.5 lies past even the partial cell, so SampleOrDefault gives the default 0 rather
            // than an edge value.
            Assert.Equal(0f, partial.SampleOrDefault(new Vector2D(3.5f, 0.5f)));
        }

        [Fact]
        public void SmartSamplingDoesNotBlendAcrossAStep()
        {
            // One row of four cells holding 0, 0.2, 5 and 5; the jump between the second and third
            // cells is the step.
            var grid = new ScalarGrid(new Rectangle2D(0, 0, 4, 1), 1f);
            grid.Chart(new Vector2D(0.5f, 0.5f), 0f);
            grid.Chart(new Vector2D(1.5f, 0.5f), 0.2f);
            grid.Chart(new Vector2D(2.5f, 0.5f), 5f);
            grid.Chart(new Vector2D(3.5f, 0.5f), 5f);

            // Between the centres 0.5 and 1.5 the values differ by 0.2, less than the last
            // argument 0.5, so they blend to 0.1.
            Assert.Equal(0.1f, grid.SampleSmart(new Vector2D(1f, 0.5f), 0.5f), 4);
            // At 1.9 the neighbours are 0.2 and 5, which differ by more than 0.5, so the nearest
            // cell's 0.2 is kept unblended; at 2.1 the nearest cell's 5 is kept the same way.
            Assert.Equal(0.2f, grid.SampleSmart(new Vector2D(1.9f, 0.5f), 0.5f), 4);
            Assert.Equal(5f, grid.SampleSmart(new Vector2D(2.1f, 0.5f), 0.5f), 4);
        }
    }
}
