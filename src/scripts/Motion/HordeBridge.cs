using UnityEngine;

namespace Assets.Scripts.Motion
{
    /// <summary>
    /// Maps Unity's XZ ground plane to Vectrics 2D space: Unity z becomes Vectrics Y, and height is
    /// dropped.
    /// </summary>
    public static class HordeBridge
    {
        /// <summary>
        /// casts the x and z component of a Unity Vector3 to a Vectrics Vector2D
        /// </summary>
        public static Vectrics.Vector2D V2(this Vector3 v)
        {
            return new Vectrics.Vector2D(v.x, v.z);
        }

        /// <summary>
        /// casts a Vectrics Vector2D into the x and z component of a Unity Vector3
        /// y is set to zero
        /// </summary>
        public static Vector3 V3(this Vectrics.Vector2D v)
        {
            return new Vector3(v.X, 0, v.Y);
        }

        /// <summary>
        /// Degrees to radians, for example 180 becomes π.
        /// </summary>
        public static float Radian(this float v)
        {
            return Vectrics.Angle.DegToRad(v);
        }

        public static float Degree(this float v)
        {
            return Vectrics.Angle.RadToDeg(v);
        }
    }
}
