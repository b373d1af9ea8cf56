/*
 * Targets a fixed list of barricades copied at construction. It reports a change only on the first
 * HasChanged call and seeds each barricade with the same distance-beyond-reach cost as
 * BarricadesTrackTarget.
 */
using System.Collections.Generic;
using System.Linq;

using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class StaticBarricadesTrackTarget : ITrackable
    {
        private List<Barricade> _trackBarricades = new List<Barricade>();
        private bool _changed = true;

        public StaticBarricadesTrackTarget(IEnumerable<Barricade> barricades)
        {
            _trackBarricades.AddRange(barricades);
        }

        public bool IsTrackable()
        {
            // Trackable only if the given sequence was non-empty.
            return _trackBarricades.Count > 0;
        }

        public bool HasChanged(IWorld world)
        {
            bool b = _changed;
            _changed = false;
            return b;
        }

        public void Seed(NavGrid nav)
        {
            foreach (Barricade bar in _trackBarricades) {
                float zeroCostDistance = bar.OuterRadius - (float)nav.CellRadius;

                nav.Seed(
                    bar, node => {
                        return System.Math.Max(0f, bar.Line.Distance(node.Center) - zeroCostDistance);
                    } );
            }
        }

        public Vector2D Snap(Vector2D pos)
        {
            // Snaps pos onto every barricade and lets Best choose among the snapped points, keyed
            // by their distance to pos.
            return _trackBarricades.Select(b => b.Snapped(pos)).Best(snapped => snapped.Distance(pos));
        }
    }
}
