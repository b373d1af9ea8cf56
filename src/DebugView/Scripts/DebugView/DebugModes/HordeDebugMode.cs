/*
 * Menu of toggles and gizmo visualizations for the Horde navigation and crowd data of every stage
 * in the current instance. FillOptions builds a root list with two sub-groups, tracker and
 * visualization, whose entries flip private flags. DrawGizmos reads those flags and, for each
 * stage, draws nav-grid cells, link gradients, dynamic link costs, actor orientation, external
 * influence forces, barricades and actor bounds. Trail samples and path lines are drawn for every
 * stage whatever the flags. The option list is rebuilt every frame while the mode is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Motion;
using Horde;
using Horde.Game;
using Horde.Game.Influence.External;
using Horde.Game.Tracking;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class HordeDebugMode : AbstractOptionsDebugMode
    {
        /// <summary>
        /// Names toggled by ToggleTrackerVisualization; a name is present at most once.
        /// </summary>
        private List<string> _shownTrackers = new List<string>();
        /// <summary>
        /// Bit mask of seeds to inspect; a cell passes a seed test when it has every bit of this
        /// mask, so the default 0 makes every cell pass both tests.
        /// </summary>
        private int _visualizedSeed = 0;

        /// <summary>
        /// Force magnitude drawn as one unit of arrow length: a force of 10000 gives an arrow of
        /// length 0.5.
        /// </summary>
        private float _forcePerUnit = 20000f;
        private bool _showExternalInfluences = false;
        private bool _showCharacterOrientation = false;

        private bool _showNavGridCells = false;
        private bool _showNavGridGradients = false;
        /// <summary>
        /// Dynamic cost drawn as one unit of arrow length: a cost of 4 scales the link direction by
        /// 0.5.
        /// </summary>
        private float _dynCostPerUnit = 8f;
        private bool _showDynamicCosts = false;
        private bool _showBarricades = false;
        private bool _showActors = false;

        public HordeDebugMode()
        {

        }

        public override string Name { get { return "HORDE"; } }
        public override string Description { get { return "Stats and Visualization"; } }

        public override int Priority { get { return 0; } }

        protected override void FillOptions(OptionsCollection options)
        {
            options.AddOption("Toggle Async", () =>
            {
                ToggleAsync();
            }, "tracker");

            // The "> Tracker" and "< Back" entries pair the root list, the null group, with the
            // tracker group, one in each direction; the visualization group below is wired the
            // same way.
            options.AddGroupOption("> Tracker", null, "tracker");
            options.AddGroupOption("< Back", "tracker", null);
            FillTrackerOptions(options);


            options.AddGroupOption("> Visualization", null, "viz");
            options.AddGroupOption("< Back", "viz", null);
            

            // VISUALIZATIONS

            // instructions
            options.AddHeader("Remember to enable Gizmos!", "viz");

            // nav grid
            options.AddOption("Cycle NavGrid Cells", CycleNavGridCells, "viz");
            options.AddOption("Toggle NavGrid Gradient", () => { _showNavGridGradients = !_showNavGridGradients; }, "viz");

            // dynamic costs
            options.AddOption("Toggle Dynamic Cost", () => { _showDynamicCosts = !_showDynamicCosts; }, "viz");

            // influences
            options.AddOption("Toggle External Influence", () => { _showExternalInfluences = !_showExternalInfluences; }, "viz");

            // actor
            options.AddOption("Toggle Character Orientation", () => { _showCharacterOrientation = !_showCharacterOrientation; }, "viz");
            
            // others
            options.AddOption("Toggle Barricades", () => { _showBarricades = !_showBarricades; }, "viz");
            options.AddOption("Toggle Actor bounds", () => { _showActors = !_showActors; }, "viz");
        }

        private void CycleNavGridCells()
        {
        }

        private void FillTrackerOptions(OptionsCollection options)
        {
        }

        private void ToggleTrackerVisualization(string name)
        {
            if (_shownTrackers.Contains(name))
            {
                _shownTrackers.Remove(name);
            }
            else
            {
                _shownTrackers.Add(name);
            }
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);
            if (_active)
            {
                // Rebuilding every frame while active lets the option list reflect current state;
                // base.Update has already passed input to the old list before it is cleared and
                // refilled.
                RebuildOptions();
            }
        }

        private void ToggleAsync()
        {
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            // Stages are fetched from the stage manager on every gizmo pass, and all stages of the
            // current instance are drawn.
            var stages = ServiceLocator.Instance.GetService<IStageManager>().GetStagesOfCurrentInstance();
            var imgr= ServiceLocator.Instance.GetService<IInstanceManager>();
            float dy;

            foreach (var stage in stages)
            {
                // Nav Grid
                if (_showNavGridCells)
                {
                    foreach (var pos in stage.NavGrid.CellsCenters)
                    {
                        NavNode node = stage.NavGrid.Sample(pos);

                        dy = 0;
                        Color color = Color.green;

                        // Each test passes when the node has every bit of _visualizedSeed: with
                        // mask 0b0100, seeds 0b0110 pass and 0b0010 fail.
                        bool isCellReachableBySeed = (node.ReachableSeeds & _visualizedSeed) == _visualizedSeed;
                        bool isCellReachedBySeed = (node.ReachedBySeeds & _visualizedSeed) == _visualizedSeed;
                        
                        if (isCellReachableBySeed && isCellReachedBySeed)
                        {
                            
                                
                            // Counts links with positive cost: none gives red, one to seven give
                            // yellow, and eight or more keep the green set above.
                            int numConnections = node.Links.Count(t => t.Cost > 0);
                            if (numConnections == 0)
                            {
                                color = Color.red;
                            }
                            else if(numConnections > 0 && numConnections < 8)
                            {
                                color = Color.yellow;
                            }
                        }                        

                        else if (isCellReachedBySeed)
                        {
                            // Reached but not reachable is cyan, reachable but not reached is
                            // blue, and neither is black.
                            color = Color.cyan;
                        }

                        else if (isCellReachableBySeed)
                        {
                            color = Color.blue;
                        }
                        else
                        {
                            color = Color.black;
                        }

                        // Squares are 90% of the grid spacing so neighbouring cells stay visibly
                        // apart.
                        DrawSquare(HordeUtils.V3(pos, dy), 0.9f * stage.NavGrid.Spacing, color);
                    }
                }

                // Nav grid gradient
                if (_showNavGridGradients)
                {
                    foreach (var node in stage.NavGrid.RawData)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            // Draws only links that have a target and a positive cost, from nodes
                            // whose ReachedBySeeds is positive.
                            if (node.Links[i].Target == null) { continue; }
                            if (node.Links[i].Cost <= 0) { continue; }
                            if (node.ReachedBySeeds <= 0) { continue; }

                            var other = node.Links[i].Target;

                            dy = 0f;

                            float myGradient = 0;
                            float otherGradient = 0;

                            var grad = myGradient - otherGradient;
                            Gizmos.color = HordeUtils.LerpGreenRedBlue(grad);

                            var a = HordeUtils.V3(node.Center, dy);
                            var b = HordeUtils.V3(other.Center, otherGradient);

                            // Each ray covers 40% of the way toward the linked cell, so rays from
                            // both ends of a link do not meet.
                            Gizmos.DrawRay(a, 0.4f * (b - a));
                        }
                    }
                }

                // Dynamic costs
                if (_showDynamicCosts)
                {
                    foreach (var pos in stage.NavGrid.CellsCenters)
                    {
                        var node = stage.NavGrid.Sample(pos);

                        dy = 0;
                        // Walks the eight link slots of the node; links with zero dynamic cost
                        // draw nothing.
                        for (int i = 0; i < 8; i++)
                        {
                            float dc = node.Links[i].DynamicCost;
                            if(dc == 0f) { continue; }
                            else
                            {
                                // The cost is divided by _dynCostPerUnit, so with the default 8 a
                                // cost of 4 gives u = 0.5, which scales the arrow and picks its
                                // colour.
                                float u = dc / _dynCostPerUnit;
                                Color color = HordeUtils.LerpRedGreen(u);
                                DrawArrow(HordeUtils.V3(pos, dy), HordeUtils.V3(u * NavNode.LinkDirections[i], 0f), color, 0.25f, 20f);
                            }
                        }
                    }
                }

                // oriented character
                if (_showCharacterOrientation)
                {
                    foreach (var a in stage.Actors)
                    {
                        var pos = a.Body.Position;
                        dy = 0f;
                        var dir = a.Body.Direction;

                        // Red arrow from the body's upside position along its facing direction.
                        DrawArrow(HordeUtils.UpsidePosV3(a.Body), HordeUtils.DirV3(a.Body), Color.red, 0.25f, 20f);
                    }
                }                

                // External Influences
                if (_showExternalInfluences)
                {
                    foreach (var infl in stage.Influences)
                    {
                        foreach (var pos in stage.NavGrid.CellsCentersInRegion(infl.Bounds))
                        {
                            // Evaluates the influence at each cell centre inside its bounds,
                            // wrapping the position as a StaticPosition.
                            var f = infl.EvaluateAtPosition(new StaticPosition(pos));

                            dy = 0.1f;

                            // Forces above 100 become arrows scaled by 1/_forcePerUnit, so 10000
                            // gives length 0.5; weaker forces are marked by a small blue cross
                            // instead.
                            if (f.Length > 100f)
                            {
                                var u = f / _forcePerUnit;
                                DrawArrow(HordeUtils.V3(pos, dy), HordeUtils.V3(u, 0f), HordeUtils.LerpRedGreen(u.Length), 0.25f, 20f);
                            }
                            else
                            {
                                var c = HordeUtils.V3(pos, dy);

                                Gizmos.color = Color.blue;

                                // Each ray starts 0.1 before the centre and runs 0.2, so the two
                                // strokes cross at the cell centre.
                                Gizmos.DrawRay(c - 0.1f * Vector3.left, 0.2f * Vector3.left);
                                Gizmos.DrawRay(c - 0.1f * Vector3.forward, 0.2f * Vector3.forward);
                            }
                        }
                    }
                }

                // Visualize character's touch region
                {
                    // Mouse-picked floor point, or null when the ray hits nothing within 100
                    // units; used below to sample the trails under the cursor.
                    var floorPos = PickFloorPosition();

                    // Mouse trail value
                    foreach (var tracker in stage.GetTrackersOfType<TrailsTracker>())
                    {
                        // Trackers without trail data are skipped; this block draws for every
                        // stage whatever the toggles.
                        if (tracker.Trails == null) { continue; }

                        foreach (var pos in tracker.Trails.CellsCenters)
                        {
                            var str = tracker.Trails.Sample(pos);

                            // Only non-zero trail samples get an arrow, raised to 0.3 so they sit
                            // above the influence arrows at 0.1.
                            if (str.IsNonZero)
                            {
                                dy = 0.3f;
                                DrawArrow(HordeUtils.V3(pos, dy), HordeUtils.V3(str, 0f), HordeUtils.LerpRedGreen(str.Length), 0.25f, 20f);
                            }
                        }

                        if (floorPos != null)
                        {
                            var p = HordeUtils.V2(floorPos.Value);
                            var str = tracker.Trails.Sample(p);
                            var str2 = tracker.Trails.SampleSmooth(p);

                            // Under the cursor, the smoothed sample is drawn in cyan and the raw
                            // sample in grey, both only when the smoothed one is non-zero.
                            if (str2.IsNonZero)
                            {
                                dy = 0.1f;
                                DrawArrow(HordeUtils.V3(p, dy), HordeUtils.V3(str2, 0f), Color.cyan, 0.25f, 20f);
                                DrawArrow(HordeUtils.V3(p, dy), HordeUtils.V3(str, 0f), Color.gray, 0.25f, 20f);
                            }
                        }
                    }

                    if (_showBarricades)
                    {
                        DrawBarricades(stage);
                    }

                    if (_showActors)
                    {
                        DrawActors(stage);
                    }

                    // paths
                    DrawPaths(stage);
                }
            }
        }

        /// <summary>
        /// For each barricade, draws red inner, magenta outer and white navigation-influence
        /// spheres at both line ends, with a magenta line between them.
        /// </summary>
        private void DrawBarricades(Stage stage)
        {
            foreach (var each in stage.Scene.Barricades)
            {
                Vector3 start = HordeBridge.V3(each.Line.Start);
                Vector3 end = HordeBridge.V3(each.Line.End);
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(start, each.InnerRadius);
                Gizmos.DrawWireSphere(end, each.InnerRadius);
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireSphere(start, each.OuterRadius);
                Gizmos.DrawWireSphere(end, each.OuterRadius);
                Gizmos.DrawLine(start, end);
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(start, each.NavigationInfluenceRadius);
                Gizmos.DrawWireSphere(end, each.NavigationInfluenceRadius);
            }
        }

        private void DrawActors(Stage stage)
        {
            foreach (var actor in stage.Actors)
            {
                Body body = actor.Body;

                Vector3 position = HordeBridge.V3(body.Position);
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(position, body.InnerRadius);
                // The outer circle is cyan when the actor's motion is progressive, yellow
                // otherwise; the line runs from the position toward Center plus Direction.
                Gizmos.color = actor.Motion.Progressive ? Color.cyan : Color.yellow ;
                Gizmos.DrawWireSphere(position, body.OuterRadius);
                Gizmos.DrawLine(position, HordeBridge.V3(body.Center + body.Direction));
            }
        }

        private void DrawPaths(Stage stage)
        {
            foreach (var tracker in stage.GetTrackersOfType<PathTracker>())
            {
                Path path = tracker.Path;
                if (path != null)
                {             
                    // Draws Count-1 segments between consecutive nodes, alternating blue and cyan;
                    // a path with fewer than two nodes draws nothing.
                    for (int i = 0; i < path.Nodes.Count - 1; i++)
                    {
                        Gizmos.color = i % 2 != 0 ? Color.cyan : Color.blue;
                        Vector3 start = HordeBridge.V3(path.Nodes[i]);
                        Vector3 end = HordeBridge.V3(path.Nodes[i+1]);
                        Gizmos.DrawLine(start, end);
                    }
                }
            }
        }

        protected Vector3? PickFloorPosition()
        {
            // Casts from the main camera through the mouse position, at most 100 units, and
            // returns the hit point or null.
            var mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit floorHit;
            if (Physics.Raycast(mouseRay, out floorHit, 100f))
            {
                return floorHit.point;
            }
            return null;
        }
    }
}
