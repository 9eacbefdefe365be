// Stand-in for XNA Framework 3.1: Vector4.
using System;
using System.Runtime.CompilerServices;
using NVector4 = System.Numerics.Vector4;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector4, this stub has no == or != operators and no Equals or ToString
    /// overrides, so Equals falls back to the default struct field comparison.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

        internal NVector4 N { get { return Unsafe.BitCast<Vector4, NVector4>(this); } }
        internal static Vector4 From(NVector4 v) { return Unsafe.BitCast<NVector4, Vector4>(v); }

        public static Vector4 Zero { get { return new Vector4(); } }

        public float LengthSquared() { return Dot(this, this); }
        public float Length() { return MathF.Sqrt(LengthSquared()); }
        public void Normalize() { this *= 1f / Length(); }
        public static float Dot(Vector4 a, Vector4 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }
        public static float Distance(Vector4 a, Vector4 b) { return (a - b).Length(); }
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { return a + (b - a) * t; }
        public static Vector4 Transform(Vector4 v, Matrix m) { return From(NVector4.Transform(v.N, m.N)); }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator -(Vector4 a) { return new Vector4(-a.X, -a.Y, -a.Z, -a.W); }
        public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
    }
}
