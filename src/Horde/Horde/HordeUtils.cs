using UnityEngine;
using Vectrics;

namespace Horde
{
    /// <summary>
    /// Conversions between the simulation's plane (X, Y) and Unity's ground plane (x, z), and the
    /// colour ramps of the debug views.
    /// </summary>
    public static class HordeUtils
    {
        public static Vector3 V3(Vector2D v, float height)
        {
            return new Vector3(v.X, height, v.Y);
        }

        public static Vector2D V2(Vector3 v)
        {
            return new Vector2D(v.x, v.z);
        }

        /// <summary>
        /// The top of the body, above its center.
        /// </summary>
        public static Vector3 UpsidePosV3(Body body)
        {
            return V3(body.Center, body.ZPosition + body.ZHeight);
        }

        public static Vector3 DirV3(Body body)
        {
            return V3(body.Direction, 0f);
        }

        /// <summary>
        /// Red at 0, green at 1.
        /// </summary>
        public static Color LerpRedGreen(float t)
        {
            return Color.Lerp(Color.red, Color.green, t);
        }

        /// <summary>
        /// Green at 0, towards red for positive values and towards blue for negative ones (full at +-1).
        /// </summary>
        public static Color LerpGreenRedBlue(float t)
        {
            return t >= 0f ? Color.Lerp(Color.green, Color.red, t) : Color.Lerp(Color.green, Color.blue, -t);
        }
    }
}
