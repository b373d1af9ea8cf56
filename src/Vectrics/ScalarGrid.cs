using System;

namespace Vectrics
{
    public class ScalarGrid : Grid<float>
    {
        /// <summary>
        /// The largest step between neighbouring cells that <see cref="SamplingMethod.SmartLerp"/> still blends over.
        /// </summary>
        public const float DefaultSmartThreshold = 0.5f;

        public enum SamplingMethod
        {
            Nearest,
            Lerp,
            SmartLerp
        }

        public ScalarGrid(Rectangle2D region, float spacing) : base(region, spacing)
        {
        }

        public float Sample(Vector2D pos, SamplingMethod method)
        {
            switch (method)
            {
                case SamplingMethod.Lerp:
                    return SampleLerp(pos);
                case SamplingMethod.SmartLerp:
                    return SampleSmart(pos, DefaultSmartThreshold);
                default:
                    return Sample(pos);
            }
        }

        /// <summary>
        /// Bilinear interpolation between the four cell centers around the position.
        /// </summary>
        public float SampleLerp(Vector2D pos)
        {
            int i00, i10, i01, i11;
            float tx, ty;
            LerpCells(pos, out i00, out i10, out i01, out i11, out tx, out ty);
            float top = CgMath.Lerp(RawData[i00], RawData[i10], tx);
            float bottom = CgMath.Lerp(RawData[i01], RawData[i11], tx);
            return CgMath.Lerp(top, bottom, ty);
        }

        /// <summary>
        /// Bilinear interpolation that does not blend across steps: neighbours that differ from the
        /// cell holding the position by more than the threshold count with that cell's value.
        /// </summary>
        public float SampleSmart(Vector2D pos, float threshold)
        {
            float own = Sample(pos);
            int i00, i10, i01, i11;
            float tx, ty;
            LerpCells(pos, out i00, out i10, out i01, out i11, out tx, out ty);
            float v00 = Near(RawData[i00], own, threshold);
            float v10 = Near(RawData[i10], own, threshold);
            float v01 = Near(RawData[i01], own, threshold);
            float v11 = Near(RawData[i11], own, threshold);
            return CgMath.Lerp(CgMath.Lerp(v00, v10, tx), CgMath.Lerp(v01, v11, tx), ty);
        }

        private static float Near(float value, float own, float threshold)
        {
            return Math.Abs(value - own) > threshold ? own : value;
        }
    }
}
