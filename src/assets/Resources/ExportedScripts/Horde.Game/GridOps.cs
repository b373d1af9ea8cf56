/*
 * Static grid operations for navigation. They turn a height ScalarGrid into NavGrid link costs,
 * cut and penalise links around barricades, masks and bodies, and read flood results (each node's
 * Previous and TotalCost) into paths and flow VectorGrids. They also resample, filter, combine and
 * transform scalar and vector grids. A negative link Cost marks a cut link throughout:
 * SimpleTransitionRules and the cutting methods write -1, and the penalty and spread methods skip
 * negative costs. Dynamic costs are a separate per-link layer that can be reset, filled from flood
 * results or bodies, and spread along aligned links.
 */
namespace Horde.Game
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Vectrics;

    public static class GridOps
    {
        /// <summary>
        /// Step length per link index. For unit axis vectors this gives 1 for the four axis links
        /// and about 1.414 for the four diagonals. ConvertFloodRegionToDynCost multiplies link i's
        /// penalty by entry i.
        /// </summary>
        public static float[] LinkWeights = new float[] {
            Vector2D.Up.Length,
            Vector2D.Right.Length,
            Vector2D.Down.Length,
            Vector2D.Left.Length,
            (Vector2D.Up + Vector2D.Right).Length,
            (Vector2D.Right + Vector2D.Down).Length,
            (Vector2D.Down + Vector2D.Left).Length,
            (Vector2D.Left + Vector2D.Up).Length,
        };

        /// <summary>
        /// Builds the cost rule used by Transcribe: a gradient outside [stepDownGradient,
        /// stepUpGradient] cuts the link with -1, anything else keeps the base cost. The negated
        /// comparisons also cut on a NaN gradient. With bounds 0.5 and -0.3, a gradient of 0.7
        /// gives -1 and 0.2 gives the base cost.
        /// </summary>
        public static Func<float, float, float> SimpleTransitionRules(float stepUpGradient, float stepDownGradient)
        {
            return delegate (float gradient, float basecost)
            {
                if (!(gradient >= stepDownGradient) || !(gradient <= stepUpGradient))
                    return -1f;
                else
                    return basecost;
            };
        }

        /// <summary>
        /// For every existing link, the gradient passed is the source value at the cell minus the
        /// value at the link's target, so a target 0.4 lower gives +0.4. Shortcuts are validated
        /// only after all link costs are written.
        /// </summary>
        public static void Transcribe(ScalarGrid source, NavGrid target, Func<float, float, float> transitionCost)
        {
            foreach (Vector2D pos in target.CellsCenters)
            {
                NavNode cell = target.Sample(pos);
                float cellValue = source.Sample(cell.Center);
                for (int i = 0; i < 8; i++)
                {
                    if (cell.Links[i].Target != null)
                    {
                        var target_ = cell.Links[i].Target;
                        var targetValue = source.Sample(target_.Center);
                        cell.Links[i].Cost = transitionCost(cellValue - targetValue, target.GetBaseCost(target_, cell));
                    }
                }
            }
            target.ValidateShortcuts();
        }

        public static void ResampleLerp(ScalarGrid source, ScalarGrid target)
        {
            foreach (Vector2D pos in target.CellsCenters)
                target.Chart(pos, source.SampleLerp(pos));
        }

        public static void ResampleSmart(ScalarGrid source, ScalarGrid target, float threshold = ScalarGrid.DefaultSmartThreshold)
        {
            foreach (Vector2D pos in target.CellsCenters)
                target.Chart(pos, source.SampleSmart(pos, threshold));
        }

        /// <summary>
        /// Follows Previous from traceStart and records each centre. The node whose Previous is
        /// null ends the walk and is not added, so a start with no Previous yields an empty path.
        /// </summary>
        public static Path TracePath(NavGrid grid, NavNode traceStart)
        {
            Path result = new Path();
            for (NavNode cell = traceStart; cell.Previous != null; cell = cell.Previous)
            {
                result.Nodes.Add(cell.Center);
            }

            return result;
        }

        /// <summary>
        /// Walks the same chain as TracePath but skips some interior nodes on straight runs, and it
        /// does include the final node. A node is skipped when the three steps around it all point
        /// the same way. For example, a straight chain A,B,C,D,E yields A,B,D,E. The loop stops
        /// after a million steps, and the path then ends with the last two nodes reached.
        /// </summary>
        public static Path TraceTightPath(NavGrid grid, NavNode traceStart)
        {
            Path result = new Path();
            NavNode node = traceStart;
            if (node.Previous == null)
                return result;

            result.Nodes.Add(node.Center);
            NavNode node2 = node.Previous;
            if (node2 == null)
                return result;

            NavNode node3 = node2.Previous;
            if (node3 == null)
            {
                result.Nodes.Add(node2.Center);
                return result;
            }

            int counter = 0;
            int abortCounter = 0;

            for (NavNode node4 = node3.Previous; node4 != null && abortCounter < 1000000; node4 = node4.Previous, abortCounter++)
            {
                if (counter == 0)
                    result.Nodes.Add(node2.Center);
                else counter--;
                var delta0 = node2.Center - node.Center;
                var delta1 = node3.Center - node2.Center;
                var delta2 = node4.Center - node3.Center;
                if (delta0.Dot(delta2) > 0 &&
                    delta0.Dot(delta1) > 0 &&
                    delta0.Cross(delta2) == 0) counter++;
                node = node2;
                node2 = node3;
                node3 = node4;
            }

            result.Nodes.Add(node2.Center);
            result.Nodes.Add(node3.Center);
            return result;
        }

        /// <summary>
        /// Converts a region of a flood course stored in a grid to a dynamic cost
        /// penalty in the same grid.
        /// </summary>
        /// <param name="source">The grid we will flood.</param>
        /// <param name="region">The rectangular region to adjust.</param>
        /// <param name="maxCost">The maximum total cost a node may have while
        /// being adjusted.</param>
        /// <param name="scale">The relative scale factor for the final dynamic
        /// cost penalty.</param>
        public static void ConvertFloodRegionToDynCost(NavGrid source,
            Rectangle2D region, float maxCost, float scale)
        {
            // A non-positive maxCost would make the scale below divide by zero or flip sign, so
            // nothing is changed.
            if (maxCost <= 0)
                return;
            // The penalty falls linearly from scale, when both total costs are 0, to 0 when their
            // average reaches maxCost. With scale 10, maxCost 20, a cell cost of 4 and a neighbour
            // cost of 8: the unit scale is 0.25, the penalty is 10 - 0.25·12 = 7, which gives 7 on
            // an axis link and about 9.9 on a diagonal.
            var unitCostScale = scale * 0.5f / maxCost;
            var cellsInRegion = source.SampleRegion(region);
            int cellInRegionCount = cellsInRegion.Count;
            for (int cellIdx = 0; cellIdx < cellInRegionCount; cellIdx++)
            {
                var cell = cellsInRegion[cellIdx];
                // Cells the flood never reached keep TotalCost at float.MaxValue and get no
                // penalty.
                if (cell.TotalCost == float.MaxValue)
                    continue;
                for (int index = 0; index < 8; index++)
                {
                    var neighbor = cell.Links[index].Target;
                    if (neighbor == null)
                        continue;
                    if (neighbor.TotalCost >= maxCost)
                        continue;
                    var penalty = scale - unitCostScale * (neighbor.TotalCost + cell.TotalCost);
                    // Overwrites, rather than adds to, the link's existing dynamic cost.
                    cell.Links[index].DynamicCost = (penalty > 0 ? penalty : 0f) * LinkWeights[index];
                }
            }
        }

        /// <summary>
        /// Index-aligned copy: each target entry is the offset from the node to its Previous, or
        /// zero for an unlinked node. The target must hold at least CellCount entries in the same
        /// layout as the source.
        /// </summary>
        public static void TranscribeRaw(NavGrid source, VectorGrid target, float halfVectorCost = 0f)
        {
            var min = 0;
            var max = source.CellCount;
            for (int i = min; i < max; i++)
            {
                var node = source.RawData[i];
                var prev = node.Previous;
                target.RawData[i] = prev == null ? Vector2D.Zero : (prev.Center - node.Center);
            }
        }

        public static void TranscribeDirectionRaw(NavGrid source, VectorGrid target)
        {
            var min = 0;
            var max = source.CellCount;
            for (int i = min; i < max; i++)
            {
                var node = source.RawData[i];
                var prev = node.Previous;
                // Same as TranscribeRaw, but each offset is normalised to unit length.
                target.RawData[i] = prev == null ? Vector2D.Zero : (prev.Center - node.Center).Normalized();
            }
        }

        public static void TranscribeCostModifiedDirectionRaw(NavGrid source, VectorGrid target, float halfSizeCost)
        {
            var min = 0;
            var max = source.CellCount;
            for (int i = min; i < max; i++)
            {
                var node = source.RawData[i];
                var prev = node.Previous;
                // Length shrinks with the predecessor's flood cost. With halfSizeCost 10, a
                // TotalCost of 10 gives length 0.5 and 30 gives 0.25.
                target.RawData[i] = prev == null ? Vector2D.Zero : (prev.Center - node.Center).Sized(1 / (1 + prev.TotalCost / halfSizeCost));
            }
        }

        /// <summary>
        /// Samples the nav grid at each target centre, so the two grids can differ in resolution. A
        /// positive halfVectorCost uses the same falloff as TranscribeCostModifiedDirectionRaw;
        /// otherwise vectors are unit length.
        /// </summary>
        public static void TranscribeResampled(NavGrid source, VectorGrid target, float halfVectorCost = 0f)
        {
            foreach (Vector2D sampleCenter in target.CellsCenters)
            {
                NavNode node = source.Sample(sampleCenter);
                NavNode prev = node.Previous;
                if (prev == null)
                {
                    target.Chart(sampleCenter, Vector2D.Zero);
                    continue;
                }
                Vector2D vect = prev.Center - node.Center;
                if (halfVectorCost > 0)
                    vect.Length = 1 / (1 + prev.TotalCost / halfVectorCost);
                else vect.Normalize();
                target.Chart(sampleCenter, vect);
            }
        }

        public struct FilterKernelEntry
        {
            public Vector2D Offset;
            public float Weight;
        };

        /// <summary>
        /// The weights sum to 1 (1/4 + 4·1/8 + 4·1/16). Offsets are added to positions as they
        /// stand and are not multiplied by grid spacing.
        /// </summary>
        public static FilterKernelEntry[] SmoothFilter = new FilterKernelEntry[] {
            new FilterKernelEntry{ Offset = Vector2D.Zero,                                         Weight = 1f/4f },

            new FilterKernelEntry{ Offset = Vector2D.Up,                                           Weight = 1f/8f },
            new FilterKernelEntry{ Offset = Vector2D.Right,                                        Weight = 1f/8f },
            new FilterKernelEntry{ Offset = Vector2D.Down,                                         Weight = 1f/8f },
            new FilterKernelEntry{ Offset = Vector2D.Left,                                         Weight = 1f/8f },

            new FilterKernelEntry{ Offset = Vector2D.Up + Vector2D.Right,                          Weight = 1f/16f },
            new FilterKernelEntry{ Offset = Vector2D.Right + Vector2D.Down,                        Weight = 1f/16f },
            new FilterKernelEntry{ Offset = Vector2D.Down + Vector2D.Left,                         Weight = 1f/16f },
            new FilterKernelEntry{ Offset = Vector2D.Left + Vector2D.Up,                           Weight = 1f/16f },
        };

        /// <summary>
        /// Weighted sum of smoothly sampled neighbours at each target centre. Filter does not
        /// normalise the kernel, so the weights must already sum to the scale wanted.
        /// </summary>
        public static void Filter(VectorGrid source, VectorGrid target, FilterKernelEntry[] kernel)
        {
            foreach (var pos in target.CellsCenters)
            {
                var result = Vector2D.Zero;
                foreach (var entry in kernel)
                {
                    result += entry.Weight * source.SampleSmooth(pos + entry.Offset);
                }
                target.Chart(pos, result);
            }
        }

        /// <summary>
        /// Evaluates op per target centre. Sources are sampled at the target's positions, so every
        /// grid involved may have its own resolution.
        /// </summary>
        public static void VectorToScalar(VectorGrid source, ScalarGrid target, Func<Vector2D, float> op)
        {
            foreach (var pos in target.CellsCenters)
            {
                var value = source.Sample(pos);
                target.Chart(pos, op(value));
            }
        }

        public static void Combine(ScalarGrid aGrid, ScalarGrid bGrid, Func<float, float, float> op, ScalarGrid target)
        {
            foreach (var pos in target.CellsCenters)
            {
                var valueA = aGrid.Sample(pos);
                var valueB = bGrid.Sample(pos);
                var result = op(valueA, valueB);
                target.Chart(pos, result);
            }
        }

        public static void Transform(ScalarGrid aGrid, Func<float, float> op, ScalarGrid target)
        {
            foreach (var pos in target.CellsCenters)
            {
                var value = aGrid.Sample(pos);
                var result = op(value);
                target.Chart(pos, result);
            }
        }

        /// <summary>
        /// Averages neighbouring flow vectors. Each kernel weight is multiplied by the non-negative
        /// dot product with the centre flow, so opposing flows count for nothing and longer vectors
        /// count for more. It is also multiplied by the inverse cost of the enabled link from the
        /// neighbour node to the centre node, and zeroed when no such link exists. A cell whose
        /// total weight is zero gets the zero vector.
        /// </summary>
        public static void SmoothFlow(VectorGrid source, VectorGrid target, NavGrid transitionMap)
        {
            foreach (var pos in target.CellsCenters)
            {
                var result = Vector2D.Zero;
                var totalWeight = 0f;
                var baseFlow = source.Sample(pos);
                foreach (var entry in SmoothFilter)
                {
                    var flow = source.Sample(pos + entry.Offset);
                    var weight = entry.Weight;
                    weight *= Math.Max(0f, flow.Dot(baseFlow));
                    if (weight > 0f)
                    {
                        var node = transitionMap.Sample(pos + entry.Offset);
                        var neighborNode = transitionMap.Sample(pos);
                        var linkIndex = node.GetEnabledLink(neighborNode);
                        if (linkIndex >= 0)
                            weight *= 1 / node.Links[linkIndex].Cost;
                        else
                            weight = 0;
                    }
                    totalWeight += weight;
                    result += weight * flow;
                }
                if (totalWeight > 0f)
                    result /= totalWeight;
                target.Chart(pos, result);
            }
        }

        /// <summary>
        /// Any cell centre within the barricade's outer radius plus half a cell of its line takes
        /// the barricade's height. When barricades overlap, the one listed later wins.
        /// </summary>
        public static void ChartBarricadeHeights(ScalarGrid target, IEnumerable<Barricade> barricades)
        {
            foreach (var pos in target.CellsCenters)
            {
                foreach (var barricade in barricades)
                {
                    var barricadeRadius = barricade.OuterRadius + 0.5f * target.Spacing;
                    if (barricade.Line.SnapDelta(pos).LengthSquared < barricadeRadius * barricadeRadius)
                        target.Chart(pos, barricade.ZHeight);
                }
            }
        }

        /// <summary>
        /// For each disabled link, every non-cut link of that link's target node gets the penalty.
        /// A node that is the target of several disabled links is penalised once per link, and the
        /// Cost &gt;= 0 check leaves -1 marks intact.
        /// </summary>
        public static void AddLocalCutTransitionsCostPenalty(NavGrid navGrid, float penalty)
        {
            for (int i = 0, cnt = navGrid.RawData.Count; i < cnt; i++)
            {
                var node = navGrid.RawData[i];
                foreach (var t in node.Links)
                {
                    if (t.Target != null && !t.Enabled)
                    {
                        var other = t.Target;
                        for (int j = 0; j < 8; j++)
                        {
                            if (other.Links[j].Cost >= 0)
                                other.Links[j].Cost += penalty;
                        }
                    }
                }
            }
        }

        internal static void CutTransitionsFromBarricades(NavGrid navGrid, float narrowness, IEnumerable<Barricade> barricades)
        {
            foreach (var barricade in barricades)
            {
                Vector2D outNormal;
                // Right-contact barricades use the clockwise normal of the line; every other case
                // starts from the counter-clockwise one.
                switch (barricade.ContactSides)
                {
                    case Barricade.Sides.Right:
                        {
                            var dir = barricade.Line.Direction;
                            outNormal = dir.OrthogonalizedClockwise();
                        }
                        break;
                    default:
                        outNormal = barricade.Line.Direction.OrthogonalizedCounterClockwise();
                        break;
                }
                var normal = outNormal;
                foreach (var node in navGrid.SampleBarricadeInfluence(barricade))
                {
                    // Both-sided barricades replace the normal per node with the normalised snap
                    // delta of the node's centre, so the cut direction depends on which side the
                    // node lies.
                    if (barricade.ContactSides == Barricade.Sides.Both)
                    {
                        normal = barricade.Line.SnapDelta(node.Center);
                        normal.Normalize();
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        // Links whose direction has a dot product above 0.5 with the normal are
                        // cut. For unit vectors this means within 60 degrees of it.
                        if (NavNode.LinkDirections[i].Dot(normal) > 0.5f)
                            node.Links[i].Cost = -1;
                    }
                }
            }
        }

        public static void ResetDynamicCosts(NavGrid navGrid)
        {
            for (int i = 0, cnt = navGrid.RawData.Count; i < cnt; i++)
            {
                var node = navGrid.RawData[i];
                for (int j = 0; j < 8; j++)
                    node.Links[j].DynamicCost = 0;
            }
        }

        /// <summary>
        /// Clears dynamic costs only in nodes inside the region; Temp values are left as they are.
        /// </summary>
        public static void ResetDynamicCosts(NavGrid navGrid, Rectangle2D region)
        {
            var nodes = navGrid.SampleRegion(region);
            for (int i = 0, cnt = nodes.Count; i < cnt; i++)
            {
                var node = nodes[i];
                for (int j = 0; j < 8; j++)
                    node.Links[j].DynamicCost = 0;
            }
        }

        /// <summary>
        /// The node under each body's centre gets weightScale times each link's cost added to its
        /// dynamic cost. Several bodies in one cell add up.
        /// </summary>
        public static void AddOccupiedTransitionsDynamicCostPenalty(NavGrid navGrid, IEnumerable<Body> bodies, float weightScale)
        {
            foreach (var body in bodies)
            {
                var node = navGrid.Sample(body.Center);
                for (int j = 0; j < 8; j++)
                {
                    if (node.Links[j].Target != null)
                        node.Links[j].DynamicCost += weightScale * node.Links[j].Cost;
                }
            }
        }

        /// <summary>
        /// Built lazily by SpreadTransitionDynamicCost. Entry [i,j] is 0.5 + 0.5·dot of link
        /// directions i and j: 1 for the same unit direction, 0.5 for perpendicular and 0 for
        /// opposite.
        /// </summary>
        public static float[,] SpreadLookupTable = null;

        static void InitSpreadLookupTable()
        {
            var linkCount = NavNode.LinkDirections.Length;
            SpreadLookupTable = new float[linkCount, linkCount];
            for (int i = 0; i < linkCount; i++)
            {
                for (int j = 0; j < linkCount; j++)
                {
                    SpreadLookupTable[i, j] = 0.5f + 0.5f * NavNode.LinkDirections[i].Dot(NavNode.LinkDirections[j]);
                }
            }
        }

        /// <summary>
        /// Spreads each non-zero dynamic cost onto the links of that link's target node, weighted
        /// by direction alignment. For a dynamic cost of 4 and ratio 0.5 the penalty is 2: an
        /// aligned link gains 2, a perpendicular one 1 and a reversed one 0. Accumulating into Temp
        /// first and adding it in a second pass stops spread values from spreading again within the
        /// same call. Only nodes with a non-zero reachable or reached-by seed mask take part.
        /// </summary>
        public static void SpreadTransitionDynamicCost(NavGrid navGrid, float ratio)
        {
            if (SpreadLookupTable == null)
                InitSpreadLookupTable();
            var linkCount = NavNode.LinkDirections.Length;
            foreach (var node in navGrid.RawData.Where(n => n.ReachableSeeds != 0 || n.ReachedBySeeds != 0))
            {
                for (int i = 0; i < linkCount; i++)
                {
                    if (node.Links[i].Cost < 0)
                        continue;
                    if (node.Links[i].DynamicCost == 0)
                        continue;
                    var otherNode = node.Links[i].Target;
                    float penalty = node.Links[i].DynamicCost * ratio;
                    for (int j = 0; j < linkCount; j++)
                    {
                        if (otherNode.Links[j].Cost < 0)
                            continue;
                        otherNode.Links[j].Temp += SpreadLookupTable[i, j] * penalty;
                    }
                }
            }
            foreach (var node in navGrid.RawData.Where(n => n.ReachableSeeds != 0 || n.ReachedBySeeds != 0))
            {
                for (int i = 0; i < 8; i++)
                {
                    node.Links[i].DynamicCost += node.Links[i].Temp;
                    node.Links[i].Temp = 0f;
                }
            }
        }

        /// <summary>
        /// Nodes where the mask is positive have all eight of their own outgoing links cut. Links
        /// from neighbours into those nodes are untouched.
        /// </summary>
        public static void CutTransitionsFrom(NavGrid navGrid, ScalarGrid mask)
        {
            foreach (var node in navGrid.RawData)
            {
                var membership = mask.Sample(node.Center);
                if (membership <= 0)
                    continue;
                for (int i = 0; i < 8; i++)
                {
                    node.Links[i].Cost = -1;
                }
            }
        }

        /// <summary>
        /// ORs seedFlag into every node the last flood reached, meaning its TotalCost is below
        /// float.MaxValue. These masks decide which nodes SpreadTransitionDynamicCost processes.
        /// </summary>
        public static void FlagFloodedNodesReachable(NavGrid navGrid, short seedFlag)
        {
            var maxCost = float.MaxValue;
            foreach (var node in navGrid.RawData)
            {
                if (node.TotalCost < maxCost)
                    node.ReachableSeeds |= seedFlag;
            }
        }

        /// <summary>
        /// Same test as FlagFloodedNodesReachable, but the flag goes into ReachedBySeeds.
        /// </summary>
        public static void FlagFloodedNodesReachedBy(NavGrid navGrid, short seedFlag)
        {
            var maxCost = float.MaxValue;
            foreach (var node in navGrid.RawData)
            {
                if (node.TotalCost < maxCost)
                    node.ReachedBySeeds |= seedFlag;
            }
        }
    }
}
