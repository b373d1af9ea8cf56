/*
 * Tracks how long a grunt has stayed within StartMatchingDistance of a target position. Evaluate
 * uses that time to blend from the starting pose toward the target pose. ProgressMatch must run
 * each step with the elapsed time: it records the starting pose on the first step inside range,
 * accumulates time, and resets to zero once the grunt leaves. IsMatchingComplete reports when the
 * time exceeds FullMatchDuration.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Vectrics;

    public class TargetMatchingInfluence : InternalInfluence
    {
        #region Fields

        public Vector2D TargetPosition;
        /// <summary>
        /// Unit direction, or zero when only a position was given.
        /// </summary>
        public Vector2D TargetRotation;

        private float _matchDuration;
        /// <summary>
        /// Pose captured when matching starts, used as the origin of the interpolations in
        /// Evaluate.
        /// </summary>
        private StaticPositionDirection _startPosDir;

        public float StartMatchingDistance = 1;

        public float FullMatchDuration = 1.5f;

        #endregion

        #region Constructors

        public TargetMatchingInfluence(Vector2D pos, Vector2D direction)
        {
            TargetPosition = pos;
            TargetRotation = direction.SafeNormalized();
            _matchDuration = 0;
        }

        public TargetMatchingInfluence(Vector2D pos)
        {
            TargetPosition = pos;
            TargetRotation = Vector2D.Zero;
            _matchDuration = 0;
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            // Blend weight for position and direction, taken over the first half of
            // FullMatchDuration; it is zero before any matching time has accumulated.
            float powFade = CgMath.Linstep(0, 0.5f*FullMatchDuration, _matchDuration);

            // not yet in effect.
            if (powFade <= 0)
            {
                return;
            }


            Vector2D tempTargetPos = CgMath.Lerp(_startPosDir.Position, TargetPosition, powFade);
            Vector2D tempTargetDir = CgMath.LerpDirection(_startPosDir.Direction, TargetRotation, powFade);

            float fraction = CgMath.Linstep(0, FullMatchDuration, _matchDuration);
            var targetVel = fraction*12f*(tempTargetPos - grunt.Body.Center);
            var forceDir = targetVel - grunt.Body.Velocity;

            float curAngle = Angle.ConeAngleRadian(tempTargetDir, grunt.Direction);
            float targetSpin = (float)(15d*fraction*Math.Sign(curAngle)*Math.Sqrt(Math.Abs(curAngle)));
            var torqueDir = targetSpin - grunt.Body.AngularVelocity;
        }

        public bool ProgressMatch(Grunt reference, float dt)
        {
            float dist = TargetPosition.Distance(reference.Position);
            // Leaving the range on any step discards progress, and re-entering captures a fresh
            // starting pose because the duration is zero again.
            if (dist < StartMatchingDistance)
            {
                // Example: on the first step inside range with dt 0.02, the pose is recorded, the
                // duration becomes 0.02, and the method returns true.
                if (_matchDuration == 0.0f)
                {
                    _startPosDir = new StaticPositionDirection(reference.Position, reference.Direction);
                }

                _matchDuration += dt;
            }
            else
            {
                _matchDuration = 0;
            }
            return _matchDuration > 0;
        }

        public bool IsMatchingComplete(IPositionDirectionProvider reference)
        {
            return _matchDuration > FullMatchDuration;
        }

        #endregion
    }
}
