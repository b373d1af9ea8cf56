/*
 * Holds a colour as four float components and offers six fixed colours, each built anew by its
 * property getter.
 */
namespace Vectrics
{
    /// <summary>
    /// An RGBA colour with components in [0, 1], for debug drawing.
    /// </summary>
    public struct Colour
    {
        public float R;
        public float G;
        public float B;
        public float A;

        /// <summary>
        /// Alpha defaults to 1, so a colour made from three components is fully opaque.
        /// </summary>
        public Colour(float r, float g, float b, float a = 1f)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Each getter passes no alpha, so these colours are opaque; Orange is full red with half
        /// green.
        /// </summary>
        public static Colour Red { get { return new Colour(1f, 0f, 0f); } }
        public static Colour Magenta { get { return new Colour(1f, 0f, 1f); } }
        public static Colour Orange { get { return new Colour(1f, 0.5f, 0f); } }
        public static Colour Blue { get { return new Colour(0f, 0f, 1f); } }
        public static Colour Cyan { get { return new Colour(0f, 1f, 1f); } }
        public static Colour Yellow { get { return new Colour(1f, 1f, 0f); } }
    }
}
