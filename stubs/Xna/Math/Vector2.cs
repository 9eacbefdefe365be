// Stand-in for XNA Framework 3.1: Vector2 (skeleton; filled in by the math part).
namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;
        public Vector2(float x, float y) { X = x; Y = y; }
    }
}
