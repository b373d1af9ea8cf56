/*
 * Pushes a moving object away along the trail field instead of along it. When a tracker with a
 * trail field exists and the field's region contains the object, the sampled gradient at its
 * position is negated, scaled by EscapeStrength and passed to the base directed-motion step.
 * Otherwise the object keeps whatever the base Evaluate produced.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Horde.Game.Tracking;
    using Vectrics;

    public class EscapeTrailsInfluence : DirectedMotionInfluence
    {
        #region Fields

        public float EscapeStrength = 1;

        /// <summary>
        /// Defaults to TrailsTracker.Identity; any sampler with the same signature can be assigned
        /// to change how the gradient is read.
        /// </summary>
        public TrailsTracker.Sampler Sampling = TrailsTracker.Identity;

        private TrailsTracker _tracker;

        #endregion

        #region Constructors

        public EscapeTrailsInfluence(TrailsTracker tracker)
        {
            _tracker = tracker;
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
            if(_tracker.Trails == null) return;
            if (!_tracker.Trails.Region.Contains(grunt.Position))
            {
                return;
            }

            Vector2D gradientDir = Sampling(_tracker.Trails, grunt.Position);
            // Negation flips the sampled direction: a gradient of (1, 0) with EscapeStrength 2
            // becomes a steer of (-2, 0).
            Vector2D direction = -EscapeStrength*gradientDir;
            ComputeDirectedMotion(grunt, direction);
        }

        #endregion
    }
}
