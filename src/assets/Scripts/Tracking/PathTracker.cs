/*
 * Finds a path on the nav grid from the source position to the tracked target, keeping it in Path.
 * It seeds the target, picks a start node those seeds can reach, floods toward the goal within the
 * cost limit and traces the path. When no goal is reached, Path is left empty.
 */
using System.Linq;

using Vectrics;
using Vectrics.Utils;

namespace Horde.Game.Tracking
{
    public class PathTracker : Tracker
    {
        private float         _costThreshold;
        private IPositionProvider _source;

        protected Path _path;

        public PathTracker(IPositionProvider source,
                           ITrackable target,
                           float maxTotalCost = float.MaxValue)
            : base(target)
        {
            _source = source;
            _costThreshold = maxTotalCost;
        }

        public IPositionProvider Source {
            get { return _source; }
        }

        public Path Path {
            get { return _path; }
        }

        protected override void Clear()
        {
            _path = new Path();
        }

        protected override void Flood(NavGrid nav)
        {
            Target.Seed(nav);
            // ORs together the seed bits of every open node, so flags 0b01 and 0b100 give 0b101;
            // the start node must share at least one of these bits.
            short targetSeeds = nav.OpenNodes.Aggregate<NavNode, short>(
                0, (flags, node) => flags |= node.ReachedBySeeds);

            NavNode start = nav.SampleNearest(Source.Position,
                node => (node.ReachableSeeds & targetSeeds) != 0);

            if (nav.FloodToGoal(start, Target.Snap(Source.Position), _costThreshold)) {
                Profiler.Push("TracePath");

                _path = nav.TraceTightPath(start);
                int lastIndex = _path.Nodes.Count - 1;

                // An empty traced path still gets one node, the target's snap of the source
                // position; otherwise the final node is moved onto the target.
                if (lastIndex >= 0) {
                    Vector2D snapped = Target.Snap(_path.Nodes[lastIndex]);
                    _path.Nodes[lastIndex] = snapped;
                } else {
                    Vector2D sourcePos = Source.Position;
                    Vector2D snappedpos = Target.Snap(sourcePos);
                    _path.Nodes.Add(snappedpos);
                }

                Profiler.Pop();
            } else {
                _path = new Path();
            }
        }
    }
}
