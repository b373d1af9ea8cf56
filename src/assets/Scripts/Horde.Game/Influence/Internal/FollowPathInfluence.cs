/*
 * Steers a moving object along the Path held by a PathTracker. Each Evaluate snaps the position
 * onto the path twice. A short look-ahead at AheadDistance blends the segment direction with the
 * vector to the ahead point to drive the base directed motion, and the resulting Force is then
 * damped near the goal. A longer look-ahead at FocusDistance supplies a FocusPosition when that
 * point lies roughly in front of the object.
 */
namespace Horde.Game.Influence.Internal
{
    using Horde.Game.Tracking;
    using Vectrics;

    public class FollowPathInfluence : DirectedMotionInfluence
    {
        #region Fields

        public float SeekMinDistance = 0;

        private PathTracker _pathTracker;

        public float FocusDistance = 5;
        public float AheadDistance = 1.5f;
        public float SeekPeakDistance = 1.0f;

        #endregion

        #region Constructors

        public FollowPathInfluence(PathTracker tracker)
        {
            _pathTracker = tracker;
        }

        #endregion

        #region Properties

        public PathTracker Tracker
        {
            get { return _pathTracker; }
            set { _pathTracker = value; }
        }

        public Path Path
        {
            // Null when no tracker is set, which Evaluate treats the same as a path with no nodes.
            get { return _pathTracker == null ? null : _pathTracker.Path; }
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            if (Path == null || Path.Nodes.Count == 0)
            {
                return;
            }
            var snap = Path.SnapToPath(grunt.Position, AheadDistance);
            var segDir = Path.Directions[snap.NodeIndex];
            var seekDir = snap.AheadPosition - grunt.Position;
            // Adding the segment direction to the seek vector keeps motion running along the path
            // while still pulling the object toward the ahead point.
            var aheadDir = (segDir + seekDir).SafeNormalized();
            ComputeDirectedMotion(grunt, aheadDir);

            // Force keeps full strength once this sum of distances reaches SeekPeakDistance and is
            // damped below it; with defaults 0 and 1, an object 0.3 from the goal and 0.2 off the
            // path is damped.
            float posCurv = snap.DistanceToGoal + snap.DistanceToPath;
            float f = CgMath.Linstep(SeekMinDistance, SeekPeakDistance, posCurv);
            Force *= f;

            var focusSnap = Path.SnapToPath(grunt.Position, FocusDistance);
            // Focus is set only with more than two units left to the goal and when the far point
            // is in front: for unit vectors, a dot above 0.5 means an angle under 60 degrees.
            if (focusSnap.DistanceToGoal > 2)
            {
                var focusDir = focusSnap.AheadPosition - grunt.Position;
                if (focusDir.SafeNormalized().Dot(grunt.Direction) > 0.5f)
                {
                    FocusPosition = focusSnap.AheadPosition; // distant target
                }
            }
        }

        #endregion
    }
}
