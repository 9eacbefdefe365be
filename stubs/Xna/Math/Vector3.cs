// Stand-in for XNA Framework 3.1: Vector3 (skeleton; filled in by the math part).
namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
    }
}
