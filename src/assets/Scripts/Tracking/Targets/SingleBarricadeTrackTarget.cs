/*
 * Targets one barricade given at construction, seeding nodes by their distance beyond its outer
 * radius and snapping positions onto it.
 */
using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class SingleBarricadeTrackTarget : ITrackable
    {
        private Barricade _barr;
        private bool _changed = true;

        public SingleBarricadeTrackTarget(Barricade area)
        {
            _barr = area;
        }

        public Barricade TargetBarricade {
            get { return _barr; }
        }

        public bool IsTrackable()
        {
            return _barr != null;
        }

        public bool HasChanged(IWorld world)
        {
            // The barricade cannot be replaced, so only the first call reports a change; later
            // refloods need the tracker to be invalidated.
            bool b = _changed;
            _changed = false;

            return b;
        }

        public void Seed(NavGrid nav)
        {
            // Cost is zero within OuterRadius minus CellRadius of the line and grows linearly
            // beyond that.
            float zeroCostDistance = _barr.OuterRadius - (float)nav.CellRadius;

            nav.Seed(_barr,
                     node => {
                return System.Math.Max(0f, _barr.Line.Distance(node.Center) - zeroCostDistance);
            }
                    );
        }

        public Vector2D Snap(Vector2D pos)
        {
            return _barr.Snapped(pos);
        }
    }
}
