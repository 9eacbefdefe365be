// Stand-in for XNA Framework 3.1: Color, in XNA 3.1's Graphics namespace.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        /// <summary>
        /// In XNA 3.1 these are properties over one packed 32-bit PackedValue; here they are plain
        /// fields and there is no packed value.
        /// </summary>
        public byte R;
        public byte G;
        public byte B;
        public byte A;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(Vector3 vector) : this(new Vector4(vector, 1f)) { }
        public Color(Vector4 vector) : this(Pack(vector.X), Pack(vector.Y), Pack(vector.Z), Pack(vector.W)) { }

        private static byte Pack(float v) { return (byte)(Math.Clamp(v, 0f, 1f) * 255f + 0.5f); }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Cyan { get { return new Color(0, 255, 255); } }
        public static Color Magenta { get { return new Color(255, 0, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0); } }
    }
}
