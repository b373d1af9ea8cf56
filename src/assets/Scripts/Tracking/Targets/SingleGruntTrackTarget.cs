/*
 * Targets one grunt's current position, reporting a change whenever the grunt enters a different
 * nav cell.
 */
using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class SingleGruntTrackTarget : ITrackable
    {
        private Grunt _grunt;
        private int _lastCellID = -1;

        public SingleGruntTrackTarget(Grunt target)
        {
            _grunt = target;
        }

        public Grunt TargetGrunt {
            get { return _grunt; }
        }

        public Vector2D Position {
            get {
                return _grunt.Position;
            }
        }

        public bool IsTrackable()
        {
            return _grunt.Body != null;
        }

        public bool HasChanged(IWorld world)
        {
            // -1 stands for a grunt without a Body, so losing or regaining the body also counts as
            // a change; a bodiless grunt on the first call reports none, since _lastCellID also
            // starts at -1.
            int cid = -1;
            if (_grunt.Body != null) {
                cid = world.NavGrid.CellID(_grunt.Position);
            } else {
                cid = -1;
            }

            if (cid != _lastCellID) {
                _lastCellID = cid;
                return true;
            }
            return false;
        }

        public void Seed(NavGrid nav)
        {
            nav.SeedNearest(_grunt.Position, -1);
        }

        public Vector2D Snap(Vector2D pos)
        {
            return Position;
        }
    }
}
