/*
 * Tracks the centers of bodies found by a list of scene queries, skipping any body with a flag in
 * IgnoreMask. Each HasChanged call recollects the positions and hashes the nav cells they fall in.
 * A change is therefore reported only when a body crosses into another cell or the set or order of
 * cells differs. Seed and Snap use the positions from the last HasChanged call.
 */
using System.Linq;
using System.Collections.Generic;

using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class GruntsTrackTarget : ITrackable
    {
        public int              Mask;
        public int              IgnoreMask;

        /// <summary>
        /// Starts at -1, which the empty-list hash of 17 never equals, so the first HasChanged
        /// always reports a change.
        /// </summary>
        private int                           _hash = -1;
        private List<Vector2D>                _trackPositions = new List<Vector2D>();
        private List<ISceneQuery>             _queriables = new List<ISceneQuery>();

        public GruntsTrackTarget(int mask)
        {
            Mask = mask;
        }

        public GruntsTrackTarget(int mask, params ISceneQuery[] targetSources)
        {
            if (targetSources != null) {
                _queriables = targetSources.ToList();
            }
            Mask = mask;
        }

        public GruntsTrackTarget(int mask, IEnumerable<ISceneQuery> targetSources)
        {
            if (targetSources != null) {
                _queriables = targetSources.ToList();
            }
            Mask = mask;
        }

        public bool IsTrackable()
        {
            return _trackPositions.Count > 0;
        }

        public bool HasChanged(IWorld world)
        {
            int hash = _hash;

            UpdateTrackPositions(world);
            _hash = ComputeHash(world.NavGrid);

            return _hash != hash;
        }

        private void UpdateTrackPositions(IWorld world)
        {
            _trackPositions.Clear();

            if (_queriables == null) return;

            foreach (var body in _queriables.SelectMany(
                                    tgt => tgt.Query<Body>(world.Scene, Mask | 2))) {
                if (!body.HasAnyFlags(IgnoreMask)) {
                    _trackPositions.Add(body.Center);
                }
            }
        }

        private int ComputeHash(NavGrid nav)
        {
            int hash = 17;

            foreach (Vector2D pos in _trackPositions) {
                // Each multiply-add mixes in order, so the same cells in another order give
                // another hash; large products wrap around under default unchecked int arithmetic.
                hash = hash * 486187739 + nav.CellID(pos);
            }

            return hash;
        }

        public void Seed(NavGrid nav)
        {
            foreach (Vector2D pos in _trackPositions) {
                nav.Seed(pos);
            }
        }

        public Vector2D Snap(Vector2D pos)
        {
            Vector2D mpos = Vector2D.Zero;
            float min_dist = float.MaxValue;

            foreach (Vector2D p in _trackPositions) {
                float d = pos.Distance(p);

                if (d < min_dist) {
                    min_dist = d;
                    mpos = p;
                }
            }

            if (min_dist < float.MaxValue) {
                return mpos;
            }

            return pos;
        }
    }
}
