// Stand-in for the script hook's GTA.Math.Matrix (only the rotation part is kept).
namespace GTA.Math
{
    /// <summary>
    /// A 3x3 rotation matrix in row-vector form (a point transforms as v * M).
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13;
        public float M21, M22, M23;
        public float M31, M32, M33;

        public static Matrix RotationQuaternion(Quaternion rotation)
        {
            float x = rotation.X, y = rotation.Y, z = rotation.Z, w = rotation.W;
            Matrix m;
            m.M11 = 1f - 2f * (y * y + z * z);
            m.M12 = 2f * (x * y + z * w);
            m.M13 = 2f * (z * x - y * w);
            m.M21 = 2f * (x * y - z * w);
            m.M22 = 1f - 2f * (z * z + x * x);
            m.M23 = 2f * (y * z + x * w);
            m.M31 = 2f * (z * x + y * w);
            m.M32 = 2f * (y * z - x * w);
            m.M33 = 1f - 2f * (y * y + x * x);
            return m;
        }

        /// <summary>
        /// Rotates <paramref name="point"/> by this matrix.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return new Vector3(
                point.X * M11 + point.Y * M21 + point.Z * M31,
                point.X * M12 + point.Y * M22 + point.Z * M32,
                point.X * M13 + point.Y * M23 + point.Z * M33);
        }
    }
}
