// Stand-in for XNA Framework 3.1: Point, Rectangle, MathHelper (skeleton; filled in by the math part).
namespace Microsoft.Xna.Framework
{
    public struct Point
    {
        public int X;
        public int Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
    }
}
