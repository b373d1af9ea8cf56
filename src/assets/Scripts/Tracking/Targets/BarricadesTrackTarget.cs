/*
 * Tracks the set of barricades returned by a list of scene queries. HasChanged re-runs the queries
 * and replaces the tracked set only when its membership differs, so IsTrackable, Seed and Snap see
 * the set from the last HasChanged call. Seed weights each node by its distance beyond a
 * barricade's reach, and Snap returns the closest snapped point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class BarricadesTrackTarget : ITrackable
    {
        private int _mask;
        private HashSet<Barricade> _trackBarricades = new HashSet<Barricade>();
        private List<ISceneQuery> _queriables = new List<ISceneQuery>();

        /// <summary>
        /// With no queries, the collected set is always empty, so this target never becomes
        /// trackable.
        /// </summary>
        public BarricadesTrackTarget(int mask)
        {
            _mask = mask;
        }

        public BarricadesTrackTarget(int mask, params ISceneQuery[] targetSources)
        {
            if (targetSources != null) {
                _queriables = targetSources.ToList();
            }
            _mask = mask;
        }

        public BarricadesTrackTarget(int mask, IEnumerable<ISceneQuery> targetSources)
        {
            if (targetSources != null) {
                _queriables = targetSources.ToList();
            }
            _mask = mask;
        }

        public int Mask {
            get { return _mask; }
        }

        public bool IsTrackable()
        {
            return _trackBarricades.Count > 0;
        }

        public bool HasChanged(IWorld world)
        {
            HashSet<Barricade> barrs = CollectBarricades(world);

            if (!barrs.SetEquals(_trackBarricades)) {
                _trackBarricades = barrs;
                return true;
            }
            return false;
        }

        private HashSet<Barricade> CollectBarricades(IWorld world)
        {
            if (_queriables == null) {
                return new HashSet<Barricade>();
            }

            return new HashSet<Barricade>(
                _queriables
                .SelectMany(tgt => tgt.Query<Barricade>(world.Scene, _mask | 1)));
        }

        public void Seed(NavGrid nav)
        {
            foreach (Barricade bar in _trackBarricades) {
                // Example: OuterRadius 2 and CellRadius 0.5 give 1.5, so a node 2.5 from the
                // barricade line seeds with cost 1, and any node within 1.5 seeds with cost 0.
                float zeroCostDistance = bar.OuterRadius - (float)nav.CellRadius;

                nav.Seed(
                    bar, node => {
                        return Math.Max(0f, bar.Line.Distance(node.Center) - zeroCostDistance);
                    } );
            }
        }

        public Vector2D Snap(Vector2D pos)
        {
            Vector2D mpos = Vector2D.Zero;
            float min_dist = float.MaxValue;

            foreach (Barricade bar in _trackBarricades) {
                Vector2D snapped = bar.Snapped(pos);

                float d = snapped.Distance(pos);

                if (d < min_dist) {
                    min_dist = d;
                    mpos = snapped;
                }
            }

            // With no barricades, min_dist stays at float.MaxValue and pos is returned unchanged.
            if (min_dist < float.MaxValue) {
                return mpos;
            }

            return pos;
        }
    }
}
