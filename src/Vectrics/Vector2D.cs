using System;

namespace Vectrics
{
    /// <summary>
    /// A 2D vector of the Vectrics plane. The plane's Y axis points down (screen style): Up is (0, -1),
    /// positive angles turn from Right towards Down.
    /// </summary>
    public struct Vector2D : IEquatable<Vector2D>
    {
        public const float Epsilon = 1e-5f;

        public float X;
        public float Y;

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2D Zero { get { return new Vector2D(0f, 0f); } }
        public static Vector2D Up { get { return new Vector2D(0f, -1f); } }
        public static Vector2D Down { get { return new Vector2D(0f, 1f); } }
        public static Vector2D Left { get { return new Vector2D(-1f, 0f); } }
        public static Vector2D Right { get { return new Vector2D(1f, 0f); } }

        public float LengthSquared
        {
            get { return X * X + Y * Y; }
        }

        /// <summary>
        /// The length; setting it rescales the vector (a zero vector stays zero).
        /// </summary>
        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
            set { this = Sized(value); }
        }

        /// <summary>
        /// The angle (radian) from Right to this vector.
        /// </summary>
        public float PolarAngleRadian
        {
            get { return (float)Math.Atan2(Y, X); }
        }

        public static Vector2D FromPolarRadian(float radian)
        {
            return new Vector2D((float)Math.Cos(radian), (float)Math.Sin(radian));
        }

        public bool IsAlmostZero
        {
            get { return LengthSquared < Epsilon * Epsilon; }
        }

        public bool IsNonZero
        {
            get { return X != 0f || Y != 0f; }
        }

        public void Normalize()
        {
            this = Normalized();
        }

        /// <summary>
        /// The unit vector of the same direction; a zero vector gives zero.
        /// </summary>
        public Vector2D Normalized()
        {
            float length = Length;
            return length > 0f ? new Vector2D(X / length, Y / length) : Zero;
        }

        /// <summary>
        /// As <see cref="Normalized"/>, but (almost) zero vectors give zero instead of noise.
        /// </summary>
        public Vector2D SafeNormalized()
        {
            return IsAlmostZero ? Zero : Normalized();
        }

        /// <summary>
        /// The vector of the same direction with the given length.
        /// </summary>
        public Vector2D Sized(float length)
        {
            return Normalized() * length;
        }

        public float Dot(Vector2D other)
        {
            return X * other.X + Y * other.Y;
        }

        /// <summary>
        /// The z component of the 3D cross product: positive when other lies on the positive
        /// rotation side of this vector.
        /// </summary>
        public float Cross(Vector2D other)
        {
            return X * other.Y - Y * other.X;
        }

        public float Distance(Vector2D other)
        {
            return (other - this).Length;
        }

        public float DistanceSquared(Vector2D other)
        {
            return (other - this).LengthSquared;
        }

        public static float Distance(Vector2D a, Vector2D b)
        {
            return a.Distance(b);
        }

        /// <summary>
        /// The vector turned a quarter turn clockwise (on the Y-down plane): Right gives Down.
        /// </summary>
        public Vector2D OrthogonalizedClockwise()
        {
            return new Vector2D(-Y, X);
        }

        /// <summary>
        /// The vector turned a quarter turn counter-clockwise (on the Y-down plane): Right gives Up.
        /// </summary>
        public Vector2D OrthogonalizedCounterClockwise()
        {
            return new Vector2D(Y, -X);
        }

        /// <summary>
        /// The part of this vector along the direction of other.
        /// </summary>
        public Vector2D ProjectedOn(Vector2D other)
        {
            float lengthSquared = other.LengthSquared;
            if (lengthSquared <= 0f)
                return Zero;
            return other * (Dot(other) / lengthSquared);
        }

        /// <summary>
        /// Reflects the vector on a surface of the given normal; the reflected normal part is
        /// scaled by the restitution (1: elastic, 0: the normal part is removed).
        /// </summary>
        public Vector2D Reflected(Vector2D normal, float restitution)
        {
            Vector2D n = normal.SafeNormalized();
            return this - n * ((1f + restitution) * Dot(n));
        }

        public Vector2D Rotated(float radian)
        {
            float cos = (float)Math.Cos(radian);
            float sin = (float)Math.Sin(radian);
            return new Vector2D(X * cos - Y * sin, X * sin + Y * cos);
        }

        public Vector2D RotatedDegree(float degree)
        {
            return Rotated(Angle.DegToRad(degree));
        }

        public void RotateDegree(float degree)
        {
            this = Rotated(Angle.DegToRad(degree));
        }

        public static Vector2D operator +(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2D operator -(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2D operator -(Vector2D a)
        {
            return new Vector2D(-a.X, -a.Y);
        }

        public static Vector2D operator *(Vector2D a, float s)
        {
            return new Vector2D(a.X * s, a.Y * s);
        }

        public static Vector2D operator *(float s, Vector2D a)
        {
            return new Vector2D(a.X * s, a.Y * s);
        }

        public static Vector2D operator /(Vector2D a, float s)
        {
            return new Vector2D(a.X / s, a.Y / s);
        }

        /// <summary>
        /// Compares the lengths.
        /// </summary>
        public static bool operator >(Vector2D a, Vector2D b)
        {
            return a.LengthSquared > b.LengthSquared;
        }

        /// <summary>
        /// Compares the lengths.
        /// </summary>
        public static bool operator <(Vector2D a, Vector2D b)
        {
            return a.LengthSquared < b.LengthSquared;
        }

        public static bool operator ==(Vector2D a, Vector2D b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector2D a, Vector2D b)
        {
            return !(a == b);
        }

        public bool Equals(Vector2D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2D && this == (Vector2D)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
        }
    }
}
