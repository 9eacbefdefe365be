// Stand-in for XNA Framework 3.1: Color, in XNA 3.1's Graphics namespace (skeleton; filled in by the math part).
namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
    }
}
