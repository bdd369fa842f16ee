// Stand-in for the script hook's GTA.Math.Quaternion (rotations in the game's axes, right-handed).
using System;
using System.Globalization;

namespace GTA.Math
{
    /// <summary>
    /// A rotation quaternion (X, Y, Z vector part, W scalar part).
    /// </summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// Rotation by <paramref name="angle"/> radians about <paramref name="axis"/>.
        /// </summary>
        public Quaternion(Vector3 axis, float angle)
        {
            this = RotationAxis(axis, angle);
        }

        public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Unit rotation axis; UnitX when there is no rotation.
        /// </summary>
        public Vector3 Axis
        {
            get
            {
                Vector3 v = new Vector3(X, Y, Z);
                if (v.LengthSquared() < 1e-12f)
                {
                    return Vector3.UnitX;
                }
                return v.Normalized;
            }
        }

        /// <summary>
        /// Rotation angle in radians, 0..2π.
        /// </summary>
        public float Angle
        {
            get
            {
                float w = System.Math.Max(-1f, System.Math.Min(1f, W));
                return 2f * (float)System.Math.Acos(w);
            }
        }

        public float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
        }

        /// <summary>
        /// Scales this quaternion to length 1; the zero quaternion stays zero.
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
            W *= inv;
        }

        /// <summary>
        /// Rotates <paramref name="point"/> by this quaternion (same as this * point).
        /// </summary>
        public Vector3 RotateTransform(Vector3 point)
        {
            // v' = v + 2u×(u×v + w·v); for a unit quaternion this equals q·v·q*.
            Vector3 u = new Vector3(X, Y, Z);
            Vector3 t = Vector3.Cross(u, point) + point * W;
            return point + 2f * Vector3.Cross(u, t);
        }

        public static Quaternion RotationAxis(Vector3 axis, float angle)
        {
            Vector3 a = axis.Normalized;
            float half = angle * 0.5f;
            float sin = (float)System.Math.Sin(half);
            return new Quaternion(a.X * sin, a.Y * sin, a.Z * sin, (float)System.Math.Cos(half));
        }

        /// <summary>
        /// Rotation of Euler angles in degrees (pitch X, roll Y, yaw Z): turned about Z, then X, then Y.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            float d = (float)System.Math.PI / 180;
            return RotationAxis(Vector3.UnitZ, euler.Z * d) * RotationAxis(Vector3.UnitX, euler.X * d) * RotationAxis(Vector3.UnitY, euler.Y * d);
        }

        public static Quaternion Conjugate(Quaternion quaternion)
        {
            return new Quaternion(-quaternion.X, -quaternion.Y, -quaternion.Z, quaternion.W);
        }

        /// <summary>
        /// Spherical interpolation along the shortest path; <paramref name="amount"/> is clamped to 0..1.
        /// </summary>
        public static Quaternion Slerp(Quaternion start, Quaternion end, float amount)
        {
            float t = System.Math.Max(0f, System.Math.Min(1f, amount));
            float dot = start.X * end.X + start.Y * end.Y + start.Z * end.Z + start.W * end.W;
            float sign = 1f;
            if (dot < 0f)
            {
                dot = -dot;
                sign = -1f;
            }

            float a;
            float b;
            if (dot > 0.9995f)
            {
                // Nearly equal: linear blend, normalized below.
                a = 1f - t;
                b = t;
            }
            else
            {
                double theta = System.Math.Acos(dot);
                double invSin = 1.0 / System.Math.Sin(theta);
                a = (float)(System.Math.Sin((1.0 - t) * theta) * invSin);
                b = (float)(System.Math.Sin(t * theta) * invSin);
            }
            b *= sign;

            Quaternion result = new Quaternion(
                a * start.X + b * end.X,
                a * start.Y + b * end.Y,
                a * start.Z + b * end.Z,
                a * start.W + b * end.W);
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Hamilton product: rotating by (left * right) rotates by right first, then by left.
        /// </summary>
        public static Quaternion operator *(Quaternion left, Quaternion right)
        {
            return new Quaternion(
                left.W * right.X + left.X * right.W + left.Y * right.Z - left.Z * right.Y,
                left.W * right.Y - left.X * right.Z + left.Y * right.W + left.Z * right.X,
                left.W * right.Z + left.X * right.Y - left.Y * right.X + left.Z * right.W,
                left.W * right.W - left.X * right.X - left.Y * right.Y - left.Z * right.Z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            return rotation.RotateTransform(point);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1} Z:{2} W:{3}", X, Y, Z, W);
        }
    }
}
