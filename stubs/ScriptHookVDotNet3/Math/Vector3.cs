// Stand-in for the script hook's GTA.Math.Vector3 (X right, Y forward, Z up).
using System;
using System.Globalization;

namespace GTA.Math
{
    /// <summary>
    /// A three-component float vector in the game's axes.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 WorldUp => new Vector3(0f, 0f, 1f);
        public static Vector3 WorldDown => new Vector3(0f, 0f, -1f);
        public static Vector3 RelativeFront => new Vector3(0f, 1f, 0f);

        public float Length()
        {
            return (float)System.Math.Sqrt(LengthSquared());
        }

        public float LengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        /// <summary>
        /// This vector scaled to length 1; the zero vector stays zero.
        /// </summary>
        public Vector3 Normalized
        {
            get
            {
                Vector3 v = this;
                v.Normalize();
                return v;
            }
        }

        /// <summary>
        /// Scales this vector to length 1; the zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            float length = Length();
            if (length == 0f)
            {
                return;
            }
            float inv = 1f / length;
            X *= inv;
            Y *= inv;
            Z *= inv;
        }

        public float DistanceTo(Vector3 position)
        {
            return (position - this).Length();
        }

        /// <summary>
        /// Distance in the X/Y plane, ignoring height.
        /// </summary>
        public float DistanceTo2D(Vector3 position)
        {
            float dx = position.X - X;
            float dy = position.Y - Y;
            return (float)System.Math.Sqrt(dx * dx + dy * dy);
        }

        public float[] ToArray()
        {
            return new float[] { X, Y, Z };
        }

        public static Vector3 Cross(Vector3 left, Vector3 right)
        {
            return new Vector3(
                left.Y * right.Z - left.Z * right.Y,
                left.Z * right.X - left.X * right.Z,
                left.X * right.Y - left.Y * right.X);
        }

        public static float Dot(Vector3 left, Vector3 right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        /// <summary>
        /// Unsigned angle between two vectors in degrees (0..180); 0 if either is zero.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = (float)System.Math.Sqrt(from.LengthSquared() * to.LengthSquared());
            if (lengths == 0f)
            {
                return 0f;
            }
            float cos = System.Math.Max(-1f, System.Math.Min(1f, Dot(from, to) / lengths));
            return (float)(System.Math.Acos(cos) * 180.0 / System.Math.PI);
        }

        /// <summary>
        /// Angle from <paramref name="from"/> to <paramref name="to"/> in degrees, positive when
        /// Cross(from, to) points along <paramref name="planeNormal"/>.
        /// </summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 planeNormal)
        {
            float angle = Angle(from, to);
            return Dot(Cross(from, to), planeNormal) < 0f ? -angle : angle;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3 operator -(Vector3 value)
        {
            return new Vector3(-value.X, -value.Y, -value.Z);
        }

        public static Vector3 operator *(Vector3 value, float scale)
        {
            return new Vector3(value.X * scale, value.Y * scale, value.Z * scale);
        }

        public static Vector3 operator *(float scale, Vector3 value)
        {
            return value * scale;
        }

        public static Vector3 operator /(Vector3 value, float scale)
        {
            return new Vector3(value.X / scale, value.Y / scale, value.Z / scale);
        }

        public static bool operator ==(Vector3 left, Vector3 right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Vector3 left, Vector3 right)
        {
            return !left.Equals(right);
        }

        public bool Equals(Vector3 other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 other && Equals(other);
        }

        public override int GetHashCode()
        {
            int hash = X.GetHashCode();
            hash = (hash * 397) ^ Y.GetHashCode();
            hash = (hash * 397) ^ Z.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1} Z:{2}", X, Y, Z);
        }
    }
}
