/*
 * Trackable target covering a fixed rectangle: it seeds the whole rectangle into the nav grid and
 * snaps positions onto it.
 */
using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class AreaTrackTarget : ITrackable
    {
        private bool _changed = true;
        private Rectangle2D _rect = Rectangle2D.Zero;

        public AreaTrackTarget(Rectangle2D area)
        {
            _rect = area;
        }

        public Rectangle2D TargetArea {
            get { return _rect; }
            set {
                _rect = value;

                _changed = true;
            }
        }

        public bool IsTrackable()
        {
            return true;
        }

        /// <summary>
        /// Works as a read-once flag: it is true after construction or a TargetArea assignment,
        /// then false until the area is set again.
        /// </summary>
        public bool HasChanged(IWorld world)
        {
            bool b = _changed;
            _changed = false;
            return b;
        }

        public void Seed(NavGrid nav)
        {
            nav.Seed(_rect);
        }

        public Vector2D Snap(Vector2D pos)
        {
            return  _rect.Snapped(pos);
        }
    }
}
