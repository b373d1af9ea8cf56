namespace Vectrics
{
    public class VectorGrid : Grid<Vector2D>
    {
        public VectorGrid(Rectangle2D region, float spacing) : base(region, spacing)
        {
        }

        /// <summary>
        /// Bilinear interpolation between the four cell centers around the position.
        /// </summary>
        public Vector2D SampleSmooth(Vector2D pos)
        {
            int i00, i10, i01, i11;
            float tx, ty;
            LerpCells(pos, out i00, out i10, out i01, out i11, out tx, out ty);
            Vector2D top = CgMath.Lerp(RawData[i00], RawData[i10], tx);
            Vector2D bottom = CgMath.Lerp(RawData[i01], RawData[i11], tx);
            return CgMath.Lerp(top, bottom, ty);
        }

        public Vector2D SampleNormalized(Vector2D pos)
        {
            return SampleSmooth(pos).SafeNormalized();
        }

        /// <summary>
        /// The smooth sample's direction, its length mapped through <see cref="CgMath.Linstep"/>.
        /// </summary>
        public Vector2D SampleLinStepped(Vector2D pos, float edge0, float edge1)
        {
            Vector2D value = SampleSmooth(pos);
            return value.SafeNormalized() * CgMath.Linstep(edge0, edge1, value.Length);
        }

        /// <summary>
        /// The smooth sample's direction, its length mapped through <see cref="CgMath.Smoothstep"/>.
        /// </summary>
        public Vector2D SampleSmoothStepped(Vector2D pos, float edge0, float edge1)
        {
            Vector2D value = SampleSmooth(pos);
            return value.SafeNormalized() * CgMath.Smoothstep(edge0, edge1, value.Length);
        }
    }
}
