/*
 * Defines a vertex with a position and a color, factory methods that fill it, and a shared vertex
 * declaration that tells the graphics device its 16-byte layout: position at byte 0, color at byte
 * 12.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public struct VertexPosColor
    {
        /// <summary>
        /// Twelve bytes for the position's three floats plus four for the packed color; this must
        /// agree with the offsets in getVertexElements.
        /// </summary>
        public static int sizeInBytes = 16;

        private static VertexDeclaration declaration = null;

        public Vector3 pos;
        public Color color;

        public static VertexPosColor init()
        {
            VertexPosColor v = new VertexPosColor();
            v.pos.X = 0;
            v.pos.Y = 0;
            v.pos.Z = 0;
            // The three-byte Color constructor sets alpha to 255, so the default vertex is opaque
            // black at the origin.
            v.color = new Color(0x00, 0x00, 0x00);
            return v;
        }
        public static VertexPosColor init(float x, float y, float z, float r, float g, float b, float a)
        {
            VertexPosColor v = new VertexPosColor();
            v.pos.X = x;
            v.pos.Y = y;
            v.pos.Z = z;
            // Components in 0..1 are scaled to bytes and truncated, so 0.5 becomes 127, not 128;
            // values outside 0..1 do not fit a byte.
            v.color = new Color((byte)(255*r), (byte)(255*g), (byte)(255*b),(byte)(255*a));
            return v;
        }
        public static VertexPosColor init(
            Vector3 copy,Color color
        )
        {
            VertexPosColor ver = new VertexPosColor();
            ver.pos = copy;
            ver.color = color;
            return ver;
        }


        public override string ToString()
        {
            return pos.ToString();
        }

        /// <summary>
        /// Gets the VertexElement array.
        /// </summary>
        /// <returns></returns>
        public static VertexElement[] getVertexElements()
        {
            VertexElement[] vertexElements = new VertexElement[2];

            vertexElements[0] = new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0);

            // Offset 12 is where the position's three 4-byte floats end.
            vertexElements[1] = new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default,
                VertexElementUsage.Color, 0);

            return vertexElements;
        }

        /// <summary>
        /// Gets the VertexDeclaration (Instantiate new if necessary).
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static VertexDeclaration getDeclaration(GraphicsDevice device)
        {
            // The device is used only on the first call; later calls return the cached declaration
            // whatever device they pass.
            if (declaration == null)
            {
                declaration = new VertexDeclaration(device,getVertexElements());
            }
            return declaration;
        }

    }//end VertexPosColor

}//end namespace
