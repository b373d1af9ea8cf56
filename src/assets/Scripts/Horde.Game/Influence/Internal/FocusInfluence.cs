/*
 * Turns a moving object toward a focus point. The point comes from either a Tracker's target
 * snapped to the object's position or an IPositionProvider, depending on which constructor was
 * used. Evaluate records the point as FocusPosition and sets a signed Torque that grows with the
 * heading error between MinTurnRadius and MaxTurnRadius.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Horde.Game.Tracking;
    using Vectrics;

    public class FocusInfluence : InternalInfluence
    {
        #region Fields

        private Tracker _target;
        private bool _hasPosProvider;
        private IPositionProvider _posProv;
        
        /// <summary>
        /// Both limits are angles in radians (pi/12 and pi/6), compared with the absolute cone
        /// angle between the heading and the direction to the focus.
        /// </summary>
        public float MinTurnRadius = (float)Math.PI / 12;
        public float MaxTurnRadius = (float)Math.PI / 6;
        public float TurnStrength = 1;

        #endregion

        #region Constructors

        public FocusInfluence(Tracker target)
        {
            _target = target;
            _hasPosProvider = false;
        }

        public FocusInfluence(IPositionProvider target)
        {
            _posProv = target;
            _hasPosProvider = true;
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            if (_target == null && !_hasPosProvider)
            {
                return; // keep current values
            }

            Vector2D focusPos = !_hasPosProvider
                ? _target.Target.Snap(grunt.Position)
                : _posProv.Position;

            Vector2D delta = focusPos - grunt.Body.Center;
            // Closer than one unit to the body center, no focus or torque is set, which also keeps
            // the normalization below away from near-zero vectors.
            if (delta.Length < 1)
            {
                return;
            }

            FocusPosition = focusPos;

            Vector2D toTarget;
            toTarget = (focusPos - grunt.Body.Center).Normalized();

            float angle = Angle.ConeAngleRadian(grunt.Direction, toTarget);
            // Weight of the heading error between the two limits; while it is zero, Torque keeps
            // the zero left by the base reset.
            float abs = CgMath.Linstep(MinTurnRadius, MaxTurnRadius, Math.Abs(angle));
            if (abs > 0)
            {
                // The sign of the cone angle picks the turn direction, and the weight scales the
                // object's MotionTorque together with TurnStrength.
                Torque = Math.Sign(angle)*abs*grunt.Description.MotionTorque*TurnStrength;
            }
        }

        #endregion
    }
}
