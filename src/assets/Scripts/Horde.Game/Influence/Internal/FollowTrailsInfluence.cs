/*
 * Steers a moving object up the trail field of a TrailsTracker. Inside the field's region, the
 * sampled gradient scaled by SeekStrength feeds the base directed motion. The resulting Force is
 * then cut back when contacts press against the heading. The tracker's target, snapped to the
 * object's position, becomes the FocusPosition.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Horde.Game.Tracking;
    using Vectrics;

    public class FollowTrailsInfluence : DirectedMotionInfluence
    {
        #region Fields

        private TrailsTracker _tracker;

        public float SqueezeAversion = 2.0f;
        public float SeekStrength = 1f;
        /// <summary>
        /// Defaults to TrailsTracker.Normalized; the second constructor replaces it.
        /// </summary>
        public TrailsTracker.Sampler Sampling = TrailsTracker.Normalized;

        #endregion

        #region Constructors

        public FollowTrailsInfluence(TrailsTracker tracker)
        {
            _tracker = tracker;
        }

        public FollowTrailsInfluence(TrailsTracker tracker, TrailsTracker.Sampler sampling)
        {
            _tracker = tracker;
            Sampling = sampling;
        }

        #endregion

        #region Properties

        public TrailsTracker Tracker
        {
            get { return _tracker; }
            set { _tracker = value; }
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);
            if (_tracker == null) return;
            if (_tracker.Trails == null) return;
            Rectangle2D region = _tracker.Trails.Region;
            if (!region.Contains(grunt.Position))
            {
                return;
            }

            Vector2D gradientDir = Sampling(_tracker.Trails, grunt.Position);
            // A near-zero gradient ends Evaluate here, before directed motion, squeeze damping or
            // focus are computed.
            if (gradientDir.IsAlmostZero) return;

            Vector2D steerDir = SeekStrength*gradientDir;

            ComputeDirectedMotion(grunt, steerDir);

            float oColDot = 0;

            foreach (Contact c in grunt.Body.Contacts)
            {
                // Each contact adds the projection of its toward-other vector, sized by
                // penetration depth, onto the heading; contacts ahead add, contacts behind
                // subtract.
                oColDot += c.ToOther(grunt.Body).Sized(c.NormalizedDepth).Dot(grunt.Direction);
            }

            // Example: with SqueezeAversion 2, a summed dot of 0.25 keeps half the force and 0.5
            // or more removes it, while a negative sum raises the factor above one.
            Force *= Math.Max(0, 1 - SqueezeAversion*oColDot);

            // make focus
            var focus = _tracker.Target.Snap(grunt.Position);
            FocusPosition = focus;
        }

        #endregion
    }
}
