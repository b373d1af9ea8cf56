/*
 * Target fixed at one settable position, which can also act as a position provider, for example as
 * a PathTracker source.
 */
using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class PositionTrackTarget : ITrackable, IPositionProvider
    {
        private Vector2D _position;
        private bool    _changed = true;

        public PositionTrackTarget(Vector2D position)
        {
            _position = position;
        }

        public Vector2D Position {
            get { return _position; }
            set {
                _position = value;
                _changed = true;
            }
        }

        public bool IsTrackable()
        {
            return true;
        }

        /// <summary>
        /// Reports true once after construction and once after each Position assignment.
        /// </summary>
        public bool HasChanged(IWorld world)
        {
            bool b = _changed;
            _changed = false;
            return b;
        }

        public void Seed(NavGrid nav)
        {
            // Seeds only the node nearest the position; Snap ignores its argument and returns that
            // position.
            nav.SeedNearest(_position, -1);
        }

        public Vector2D Snap(Vector2D pos)
        {
            return _position;
        }
    }
}
