/*
 * Vertex layout with a position and a normal, plus static factory methods. It also describes its
 * memory layout so a graphics device can read vertex buffers, and the declaration built from that
 * description is cached once for all callers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public struct VertexPosNormal
    {
        /// <summary>
        /// This is 3 position floats plus 4 normal floats, 28 bytes; the stride must match the
        /// offsets in getVertexElements.
        /// </summary>
        public static int sizeInBytes = 7 * sizeof(float);

        public Vector3 pos;
        /// <summary>
        /// The normal is stored as four components. The first two init overloads set only X, Y and
        /// Z, so W stays zero.
        /// </summary>
        public Vector4 nor;

        public static VertexPosNormal init()
        {
            VertexPosNormal vertex = new VertexPosNormal();
            vertex.pos.X = 0;
            vertex.pos.Y = 0;
            vertex.pos.Z = 0;

            vertex.nor.X = 0;
            vertex.nor.Y = 0;
            vertex.nor.Z = 0;
            return vertex;
        }

        public static VertexPosNormal init(float x, float y, float z, float nx, float ny, float nz)
        {
            VertexPosNormal vertex = new VertexPosNormal();
            vertex.pos.X = x;
            vertex.pos.Y = y;
            vertex.pos.Z = z;

            vertex.nor.X = nx;
            vertex.nor.Y = ny;
            vertex.nor.Z = nz;
            return vertex;
        }

        public static VertexPosNormal init(Vector3 position, Vector4 normal)
        {
            VertexPosNormal vertex = new VertexPosNormal();
            vertex.pos = position;
            vertex.nor = normal;
            return vertex;
        }

        /// <summary>
        /// Built on the first getDeclaration call and returned on every later call, whatever device
        /// is passed.
        /// </summary>
        private static VertexDeclaration declaration = null;

        public static VertexElement[] getVertexElements()
        {
            VertexElement[] elements = new VertexElement[2];

            elements[0] = new VertexElement(
                (short)0,
                (short)0,
                VertexElementFormat.Vector3,
                VertexElementMethod.Default,
                VertexElementUsage.Position,
                0);

            // Offset 12 is where the normal begins, right after three 4-byte position floats; both
            // elements are in stream 0.
            elements[1] = new VertexElement(
                (short)0,
                (short)12,
                VertexElementFormat.Vector4,
                VertexElementMethod.Default,
                VertexElementUsage.Normal,
                0);

            return elements;
        }

        public static VertexDeclaration getDeclaration(GraphicsDevice device)
        {
            if (declaration == null)
            {
                declaration = new VertexDeclaration(device, getVertexElements());
            }
            return declaration;
        }

        public override string ToString()
        {
            return pos.ToString();
        }
    }
}
