// Stand-in for XNA Framework 3.1: Rectangle, MathHelper.
namespace Microsoft.Xna.Framework
{
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    /// <summary>
    /// XNA's MathHelper also has Pi, PiOver2, ToRadians, Clamp and Lerp.
    /// </summary>
    public static class MathHelper
    {
        public const float TwoPi = (float)(System.Math.PI * 2.0);
        public const float PiOver4 = (float)(System.Math.PI / 4.0);
    }
}
