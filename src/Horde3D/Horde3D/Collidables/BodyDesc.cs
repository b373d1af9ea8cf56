/*
 * Holds a body's tunable physical parameters: motion, rotation, drag, impulse thresholds and
 * geometry. The constructor sets the name, mass and both radii, derives the angular mass from
 * them, and adds the Motive flag.
 */
namespace Horde
{
    public class BodyDesc : CollidableDesc
    {
        public BodyDesc( string name, float radius, float estimatedRadius, float maxMass)
        {
            Name = name;
            Mass = maxMass;
            InnerRadius = radius;
            OuterRadius = estimatedRadius;

            // The mean radius is a quarter of the sum of the two radii. Example: radii 0.8 and 1.2
            // give 0.5, so the angular mass is 0.25 × 100 = 25 for a mass of 100.
            float meanRadius = 0.25f * ( radius + estimatedRadius );
            AngularMass = meanRadius * meanRadius * Mass;

            // OR-ing keeps any flags already set and adds Motive.
            Flags |= (int)StaticHordeFlags.Motive;
        }

        /// <summary>
        /// Moment of inertia around the center of the circle.
        /// </summary>
        public float AngularMass = 0;
        public float DazedImpulse = 50;
        public float StumbleImpulse = 400;
        public float PushImpulse = 250;
        public float MotionForce = 2000;
        public float MotionTorque = 2000;
        public float DefaultMotionSpeed = 1;

        public float TorqueMinAngle = 0.15707964f;
        public float TorqueMaxAngle = 1.5707964f;

        public float ForceAlignmentFactor = 0.5f;
        public float ForceMinAlignment = 0.33f;
        public float ForceMaxAlignment = 0.66f;

        public float Mass = 100f;
        public float Height = 2f;

        public float InnerRadius = 0.8f; // Inner radius of movement region
        public float OuterRadius = 1.2f; // Outer radius of movement region

        public float ConstMotionDrag = 10f;
        public float LinearMotionDrag = 1f;
        public float QuadMotionDrag = 0.05f;

        public float ConstRotationDrag = 1f;
        public float LinearRotationDrag = 10f;
        public float QuadRotationDrag = 0.4f;
    }
}
