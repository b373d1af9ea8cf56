using System;

namespace Vectrics
{
    public static class Angle
    {
        public static float DegToRad(float degree)
        {
            return degree * CgMath.D2R;
        }

        public static float RadToDeg(float radian)
        {
            return radian * CgMath.R2D;
        }

        /// <summary>
        /// Wraps an angle into (-PI, PI].
        /// </summary>
        public static float NormalizeRad(float radian)
        {
            double twoPi = 2 * Math.PI;
            double wrapped = radian - twoPi * Math.Floor((radian + Math.PI) / twoPi);
            if (wrapped <= -Math.PI)
                wrapped += twoPi;
            return (float)wrapped;
        }

        /// <summary>
        /// The signed angle (radian, in [-PI, PI]) to turn the direction from onto the direction to.
        /// </summary>
        public static float ConeAngleRadian(Vector2D from, Vector2D to)
        {
            if (from.IsAlmostZero || to.IsAlmostZero)
                return 0f;
            return (float)Math.Atan2(from.Cross(to), from.Dot(to));
        }

        public static float ConeAngleDegree(Vector2D from, Vector2D to)
        {
            return RadToDeg(ConeAngleRadian(from, to));
        }
    }
}
