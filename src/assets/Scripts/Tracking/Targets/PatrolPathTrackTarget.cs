/*
 * Leads trackers along a patrol route one waypoint at a time, judging progress from another
 * tracker's trails. A waypoint's rating is the longest trail vector sampled within one unit of it.
 * The first Seed starts from the best-rated waypoint, and each Seed advances by at most one when
 * the next waypoint's rating exceeds NodeReachedThreshold. Only the waypoint after the current one
 * is seeded and returned by Snap.
 */
using System.Linq;
using System.Collections.Generic;

using Vectrics;
using Vectrics.Utils;

namespace Horde.Game.Tracking.Targets
{
    public class PatrolPathTrackTarget : ITrackable
    {
        private TrailsTracker _patrolTracker;
        public float NodeReachedThreshold = 0.75f;

        private int _currentIndex = -1;
        private List<Vector2D> _positions;

        public PatrolPathTrackTarget(IEnumerable<Vector2D> positions, TrailsTracker patrolTracker)
        {
            _positions = new List<Vector2D>(positions);
            _patrolTracker = patrolTracker;
        }

        public TrailsTracker PatrolTracker {
            get { return _patrolTracker; }
            set { _patrolTracker = value; }
        }

        public IEnumerable<Vector2D> Positions {
            get { return _positions; }
            set { _positions = new List<Vector2D>(value); }
        }


        public bool IsTrackable()
        {
            return true;
        }

        public bool HasChanged(IWorld world)
        {
            // Always reporting a change makes the owning tracker reflood, and so re-check
            // progress, on every update.
            return true;
        }

        public void Seed(NavGrid nav)
        {
            if (_patrolTracker == null || _patrolTracker.Trails == null || _positions.Count == 0) {
                return;
            }

            // -1 marks that no waypoint has been chosen yet, so a Snap before the first Seed
            // targets index 0.
            if (_currentIndex == -1) {
                _currentIndex = GetClosestPathNode();
            }

            if (CalculateNodeRating(NextNodeIndex) > NodeReachedThreshold) {
                _currentIndex = NextNodeIndex;
            }

            nav.Seed(_positions[NextNodeIndex]);
        }

        private int NextNodeIndex {
            // Wraps to the start: with three waypoints and current index 2, the next index is (2 +
            // 1) % 3 = 0.
            get { return (_currentIndex + 1) % _positions.Count; }
        }

        private int GetClosestPathNode()
        {
            float cost = 0.0f;
            int index = 0;

            for (int i = 0; i < _positions.Count; i++) {
                float newCost = CalculateNodeRating(i);

                // The strict comparison keeps the earlier index on ties, and keeps index 0 when
                // every rating is 0.
                if (newCost > cost) {
                    cost = newCost;
                    index = i;
                }
            }

            return index;
        }

        private float CalculateNodeRating(int i)
        {
            Vector2D pos = _positions[i];
            Rectangle2D nbhd = Rectangle2D.FromCenterRadius(pos, 1.0f);
            float cost = _patrolTracker
                         .Trails
                         .SampleRegion(nbhd)
                         .Select(node => node.Length)
                         .DefaultIfEmpty(0.0f)
                         .Max();

            return cost;
        }

        public Vector2D Snap(Vector2D pos)
        {
            int nextIndex = (_currentIndex + 1) % _positions.Count;
            return _positions[nextIndex];
        }
    }
}
