/*
 * Charts trails in two passes. The first pass runs outward from the tracked target over its
 * flooded region. The grid is then reseeded with ReverseSeed and flooded again, and the second
 * pass runs inward to a depth of InteriorDepth times that second flood's maximum distance.
 */
using Vectrics;
using Vectrics.Utils;

namespace Horde.Game.Tracking
{
    public class InteriorTrailsTracker : TrailsTracker
    {
        /// <summary>
        /// Assigning this does not call Invalidate, so the new value only takes effect on the next
        /// flood.
        /// </summary>
        public bool UniformLength;
        private float _interiorDepth = 1.0f;

        public InteriorTrailsTracker(ITrackable target, Behaviour updateBehaviour = Behaviour.Lazy)
            : base(target, updateBehaviour)
        {
        }

        public float InteriorDepth {
            get { return _interiorDepth; }
            set {
                _interiorDepth = value;
                Invalidate();
            }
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

            nav.ReverseSeed();

            max_dist = nav.Flood();
            ChartTrails(nav, _interiorDepth * max_dist, false, -1);
        }
    }
}
