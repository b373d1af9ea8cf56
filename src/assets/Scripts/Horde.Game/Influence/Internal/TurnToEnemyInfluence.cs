/*
 * Turns and pushes a moving object toward the best of the bodies it touches. Evaluate scores each
 * contact whose other body matches Mask and not IgnoreMask, weighing penetration depth against how
 * well the direction to that body lines up with the heading. The winner yields a signed Torque and
 * a Force toward it that fades as the turn or the overlap grows. The contact's Body position
 * becomes FocusPosition.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Vectrics;

    public class TurnToEnemyInfluence : InternalInfluence
    {
        #region Fields

        public int Mask;
        public int IgnoreMask;
        /// <summary>
        /// Angles in radians bounding the heading error over which turning ramps up and pushing
        /// fades out.
        /// </summary>
        public float MinTurnRadius = (float)Math.PI/10;
        public float MaxTurnRadius = (float)Math.PI/2;
        public float PushStrength = 1;
        public float TurnStrength = 1;

        public float PenetrationScoreWeight = 3;
        public float AlignmentScoreWeight = 0.5f;

        #endregion

        #region Constructors

        public TurnToEnemyInfluence(int mask)
        {
            Mask = mask;
        }

        public TurnToEnemyInfluence(int mask, int ignoreMask)
        {
            Mask = mask;
            IgnoreMask = ignoreMask;
        }
        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            Contact focusContact = null;

            float bestScore = float.MinValue;
            Vector2D barrToB = Vector2D.Zero;
            foreach (Contact c in grunt.Body.Contacts)
            {
                var other = c.GetOther(grunt.Body);

                if (!other.HasFlags(Mask))
                {
                    continue;
                }
                
                if (other.HasAnyFlags(IgnoreMask))
                {
                    continue;
                }

                Vector2D snapDelta = other.Snapped(grunt.Body.Center);
                Vector2D toB = (snapDelta - grunt.Body.Center).SafeNormalized();

                // Example with defaults: depth 0.2 and alignment 1 score 3*0.2 + 0.5*1 = 1.1,
                // beating depth 0.3 and alignment -0.5, which score 0.65.
                float score = PenetrationScoreWeight*c.NormalizedDepth + AlignmentScoreWeight*toB.Dot(grunt.Direction);
                // Only a strictly higher best score skips a contact, so ties go to the later
                // contact.
                if (bestScore > score)
                {
                    continue;
                }

                bestScore = score;
                focusContact = c;
                barrToB = toB;
            }

            if (focusContact != null)
            {
                float angle = Angle.ConeAngleRadian(grunt.Direction, barrToB);
                float abs = CgMath.Linstep(MinTurnRadius, MaxTurnRadius, Math.Abs(angle));

                Torque = Math.Sign(angle) * abs * grunt.Description.MotionTorque * TurnStrength;
                // The push fades as the turn weight rises and as penetration deepens, so at full
                // weight or full depth the object turns without pushing.
                Force = (1 - abs)*grunt.Description.MotionForce*PushStrength*barrToB*(1-focusContact.NormalizedDepth);

                FocusPosition = focusContact.Body.Position;
            }
        }

        #endregion
    }
}
