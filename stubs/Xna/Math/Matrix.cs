// Stand-in for XNA Framework 3.1: Matrix (row vectors, right-handed; the work is done by System.Numerics.Matrix4x4).
using System.Runtime.CompilerServices;
using M4 = System.Numerics.Matrix4x4;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// XNA's Matrix also has the Translation, Forward and Up properties, Decompose, CreateWorld,
    /// CreateFromQuaternion and the +, - and unary - operators; none exist in this stub.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;
        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        internal M4 N { get { return Unsafe.BitCast<Matrix, M4>(this); } }
        internal static Matrix From(M4 m) { return Unsafe.BitCast<M4, Matrix>(m); }

        public static Matrix Identity { get { return From(M4.Identity); } }

        public static Matrix CreateTranslation(Vector3 position) { return From(M4.CreateTranslation(position.N)); }
        public static Matrix CreateTranslation(float x, float y, float z) { return From(M4.CreateTranslation(x, y, z)); }
        public static Matrix CreateScale(float scale) { return From(M4.CreateScale(scale)); }
        public static Matrix CreateScale(Vector3 scales) { return From(M4.CreateScale(scales.N)); }
        public static Matrix CreateScale(float xScale, float yScale, float zScale) { return From(M4.CreateScale(xScale, yScale, zScale)); }
        public static Matrix CreateRotationX(float radians) { return From(M4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(M4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return From(M4.CreateRotationZ(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(M4.CreateFromAxisAngle(axis.N, angle)); }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) { return From(M4.CreateLookAt(cameraPosition.N, cameraTarget.N, cameraUpVector.N)); }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance) { return From(M4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance)); }
        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane) { return From(M4.CreateOrthographic(width, height, zNearPlane, zFarPlane)); }
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane) { return From(M4.CreateOrthographicOffCenter(left, right, bottom, top, zNearPlane, zFarPlane)); }

        public static Matrix Invert(Matrix matrix) { M4 r; M4.Invert(matrix.N, out r); return From(r); }
        public static Matrix Transpose(Matrix matrix) { return From(M4.Transpose(matrix.N)); }

        public static Matrix operator *(Matrix a, Matrix b) { return From(a.N * b.N); }
        public static bool operator ==(Matrix a, Matrix b) { return a.N == b.N; }
        public static bool operator !=(Matrix a, Matrix b) { return a.N != b.N; }
    }
}
