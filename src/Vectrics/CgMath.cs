using System;

namespace Vectrics
{
    /// <summary>
    /// Scalar and vector helpers in the manner of shader languages.
    /// </summary>
    public static class CgMath
    {
        public const float D2R = (float)(Math.PI / 180.0);
        public const float R2D = (float)(180.0 / Math.PI);

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Clamps to [0, 1].
        /// </summary>
        public static float Saturate(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static double Saturate(double value)
        {
            return value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);
        }

        /// <summary>
        /// Clamps to [-1, 1].
        /// </summary>
        public static float SaturateSigned(float value)
        {
            return Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// Clamps each component to [-1, 1].
        /// </summary>
        public static Vector2D SaturateSigned(Vector2D value)
        {
            return new Vector2D(SaturateSigned(value.X), SaturateSigned(value.Y));
        }

        public static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        public static Vector2D Lerp(Vector2D from, Vector2D to, float t)
        {
            return from + (to - from) * t;
        }

        /// <summary>
        /// Turns the direction from towards the direction to by the fraction t of the angle between
        /// them; the result is a unit vector.
        /// </summary>
        public static Vector2D LerpDirection(Vector2D from, Vector2D to, float t)
        {
            if (from.IsAlmostZero)
                return to.SafeNormalized();
            return from.Normalized().Rotated(Angle.ConeAngleRadian(from, to) * t);
        }

        /// <summary>
        /// 0 at a and below, 1 at b and above, linear in between (a may be greater than b).
        /// </summary>
        public static float Linstep(float a, float b, float x)
        {
            if (a == b)
                return x < a ? 0f : 1f;
            return Saturate((x - a) / (b - a));
        }

        /// <summary>
        /// As <see cref="Linstep"/> with a smooth (Hermite) ramp.
        /// </summary>
        public static float Smoothstep(float a, float b, float x)
        {
            float t = Linstep(a, b, x);
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// Moves value towards target by at most maxDelta, never past it.
        /// </summary>
        public static float Towards(float value, float target, float maxDelta)
        {
            float delta = target - value;
            if (Math.Abs(delta) <= maxDelta)
                return target;
            return value + Math.Sign(delta) * maxDelta;
        }

        public static Vector2D Towards(Vector2D value, Vector2D target, float maxDelta)
        {
            Vector2D delta = target - value;
            float distance = delta.Length;
            if (distance <= maxDelta || distance == 0f)
                return target;
            return value + delta * (maxDelta / distance);
        }

        /// <summary>
        /// The component-wise maximum.
        /// </summary>
        public static Vector2D Max(Vector2D a, Vector2D b)
        {
            return new Vector2D(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        public static float Max(params float[] values)
        {
            float result = float.MinValue;
            foreach (float value in values)
            {
                if (value > result)
                    result = value;
            }
            return result;
        }
    }
}
