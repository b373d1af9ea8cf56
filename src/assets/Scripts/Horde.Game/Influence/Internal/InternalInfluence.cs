/*
 * Holds the result state shared by internal influences: a force, a torque and an optional focus
 * position. Subclasses fill this state in Evaluate, and Apply pushes the force and torque into the
 * body. Overrides call base.Evaluate first, so each evaluation starts from zero force, zero torque
 * and no focus. A separation influence that pushes away from overlapping bodies is also defined
 * here.
 */
namespace Horde.Game.Influence.Internal
{
    using Vectrics;

    public abstract class InternalInfluence : IInternalInfluence
    {
        #region Fields

        private Vector2D _force;
        private float _torque;
        private Vector2D? _focusPosition;
        #endregion

        #region Constructors

        #endregion

        #region Properties

        public Vector2D Force
        {
            get { return _force; }
            protected set { _force = value; }
        }

        public float Torque
        {
            get { return _torque; }
            protected set { _torque = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Force acts at the body center and so adds no torque of its own; Apply uses whatever the
        /// last Evaluate left, so Evaluate must run first.
        /// </summary>
        public void Apply(IMovingObject grunt)
        {
            grunt.Body.ApplyForce(grunt.Body.Center, Force);
            grunt.Body.ApplyTorque(Torque);
        }

        /// <summary>
        /// Clears the previous results; without this reset, overrides that return early would leave
        /// stale values behind.
        /// </summary>
        public virtual void Evaluate(IMovingObject grunt)
        {
            Force = Vector2D.Zero;
            Torque = 0;
            FocusPosition = null;
        }

        /// <summary>
        /// Null means the influence has no point of interest this evaluation.
        /// </summary>
        public Vector2D? FocusPosition
        {
            get { return _focusPosition; }
            protected set { _focusPosition = value; }
        }

        #endregion
    }

    public class SeperationInfluence : InternalInfluence
    {
        /// <summary>
        /// Contact bodies that pass HasFlags for this mask are excluded from separation.
        /// </summary>
        public int IgnoreMask;

        public float SeperationForce = 2000;

        public SeperationInfluence(float seperationForce, int ignoreMask = 0)
        {
            SeperationForce = seperationForce;
            IgnoreMask = ignoreMask;
        }

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            var forceDir = Vector2D.Zero;
            foreach (Contact c in grunt.Body.Contacts)
            {
                // Only body-to-body contacts contribute; other contact kinds are skipped.
                var cbc = c as BodyBodyContact;
                if (cbc == null)
                {
                    continue;
                }

                var other = cbc.GetOther(grunt.Body);

                if (other.HasFlags(IgnoreMask))
                {
                    continue;
                }

                // Subtracting the vector toward the other body, sized by penetration depth, pushes
                // harder away from deeper overlaps; contacts on opposite sides partly cancel.
                forceDir -= cbc.ToOther(grunt.Body).Sized(cbc.NormalizedDepth);
            }

            // Example: one contact to the right with depth 0.1 gives a direction of (-0.1, 0) and,
            // with the default of 2000, a force of (-200, 0).
            Force = SeperationForce*forceDir;
        }
    }
}
