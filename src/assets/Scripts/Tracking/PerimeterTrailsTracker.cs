/*
 * Charts trails outward from the tracked target across its flooded region. With UniformLength set,
 * the trails are charted without a length argument; otherwise the flood's maximum distance is
 * passed.
 */
using Vectrics;
using Vectrics.Utils;

namespace Horde.Game.Tracking
{
    public class PerimeterTrailsTracker : TrailsTracker
    {
        public bool UniformLength;

        public PerimeterTrailsTracker(ITrackable target, Behaviour updateBehaviour = Behaviour.Lazy)
            : base(target, updateBehaviour)
        {
        }

        protected override void Flood(NavGrid nav)
        {
            Target.Seed(nav);
            float max_dist = FloodTrackedRegion(nav);

            PrepareTrails(nav);

            if (UniformLength) {
                ChartTrails(nav);
            } else {
                ChartTrails(nav, max_dist);
            }
        }
    }
}
